<%@ Page Language="C#" AutoEventWireup="true" Inherits="GroupFirmMasterCustomerList" %>
<!DOCTYPE html>
<html>
<head>
    <title>Firm Master Customer List</title>
</head>
<body>
    <form id="form1" runat="server">
        Group Firm <asp:DropDownList ID="ddlFirmList" runat="server" />
        <asp:Button ID="btnGetList" runat="server" Text="Get List" OnClick="btnGetList_Click" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:GridView ID="dgCustList" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="cbCustList" runat="server" Checked='<%# Convert.ToString(Eval("Flag")) == "1" %>' />
                        <asp:TextBox ID="txtCust" runat="server" Text='<%# Eval("id") %>' style="display:none" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="name" HeaderText="Customer" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
