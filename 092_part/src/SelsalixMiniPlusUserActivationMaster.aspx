<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelsalixMiniPlusUserActivationMaster" %>
<!DOCTYPE html>
<html>
<head>
    <title>Selsalix Mini Plus User Activation</title>
</head>
<body>
    <form id="form1" runat="server">
        Users: <asp:ListBox ID="lstUser" runat="server" SelectionMode="Multiple" />
        Status: <asp:DropDownList ID="ddlUserSelectionType" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:DataGrid ID="grdControl" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Active">
                    <ItemTemplate>
                        <asp:CheckBox ID="chkbox" runat="server" Text='<%# Eval("Name") %>' Checked='<%# Convert.ToBoolean(Eval("Selected")) %>' AutoPostBack="true" OnCheckedChanged="ChckedChanged" />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Id">
                    <ItemTemplate>
                        <asp:Label ID="lblID" runat="server" Text='<%# Eval("ID") %>' />
                        <asp:Label ID="lblUserParentId" runat="server" Text='<%# Eval("UserParentId") %>' Visible="false" />
                        <asp:Label ID="lblUpsertId" runat="server" Visible="false" />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Login" HeaderText="Login" />
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
