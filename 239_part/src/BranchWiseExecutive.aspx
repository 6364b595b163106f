<%@ Page Language="C#" AutoEventWireup="true" Inherits="BranchWiseExecutive" %>
<!DOCTYPE html>
<html>
<head>
    <title>Branch Wise Executive</title>
</head>
<body>
    <form id="form1" runat="server">
        Branch <asp:DropDownList ID="ddlBranch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBranch_SelectedIndexChanged" />
        Executive <asp:DropDownList ID="ddlExecutive" runat="server" OnSelectedIndexChanged="ddlExecutive_SelectedIndexChanged" />
        Status <asp:DropDownList ID="ddlStatus" runat="server" OnSelectedIndexChanged="ddlStatus_SelectedIndexChanged">
            <asp:ListItem>All</asp:ListItem>
            <asp:ListItem>Activated</asp:ListItem>
            <asp:ListItem>Deactivated</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Label ID="lblMessage" runat="server" ForeColor="Red" />
        <asp:HiddenField ID="hdnFieldIsAll" runat="server" />
        <asp:GridView ID="dgAllExecutives" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnPageIndexChanging="dgAllExecutives_PageIndexChanging">
            <Columns>
                <asp:TemplateField HeaderText="Executive">
                    <ItemTemplate>
                        <asp:HiddenField ID="hdfid" runat="server" Value='<%# Eval("id") %>' />
                        <asp:Label ID="lblExecutiveName" runat="server" Text='<%# Eval("Name") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Active">
                    <ItemTemplate>
                        <asp:CheckBox ID="chkIsActive" runat="server" Checked='<%# Eval("IsActive").ToString() == "1" || Eval("IsActive").ToString() == "True" %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Device">
                    <ItemTemplate>
                        <asp:Button ID="btnClearDevice" runat="server" Text="Clear Device Id" OnClick="btnClearDeviceId_Click" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Visible="false" OnClick="GetSelectedRecords" />
    </form>
</body>
</html>
