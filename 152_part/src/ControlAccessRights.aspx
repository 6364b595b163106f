<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmControlAccessRights" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Control Access Rights</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <table>
            <tr>
                <td><asp:Label ID="lblAccessFor" runat="server" Text="Access For" /></td>
                <td><asp:DropDownList ID="cmbAccessFor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbAccessFor_SelectedIndexChanged" /></td>
                <td><asp:CheckBox ID="chkIsApplyToGroup" runat="server" Text="Apply To Group" AutoPostBack="true" OnCheckedChanged="chkIsApplyToGroup_CheckedChanged" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label1" runat="server" Text="User" /></td>
                <td><asp:DropDownList ID="cmbUser" runat="server" AutoPostBack="true" /></td>
            </tr>
            <tr id="trUserRole" runat="server" style="display:none">
                <td><asp:Label ID="lblUserRole" runat="server" Text="User Role" /></td>
                <td><asp:DropDownList ID="ddlUserRole" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblAccessForGroup" runat="server" Text="User Type" style="display:none" /></td>
                <td><asp:DropDownList ID="cmbAccessForUserTypeName" runat="server" style="display:none" AutoPostBack="true" OnSelectedIndexChanged="cmbAccessForUserTypeName_SelectedIndexChanged" /></td>
            </tr>
        </table>
        <asp:CheckBox ID="chkMVP" runat="server" Text="MVP" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" />
        <asp:Button ID="btnFetchAccessRight" runat="server" Text="Fetch Access Right" Visible="false" OnClick="btnFetchAccessRight_Click" />
        <asp:Button ID="btnBack" runat="server" Text="Back" Visible="false" OnClick="btnBack_Click" />
        <asp:Label ID="lblSuccessMsg" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:TextBox ID="TextBox1" runat="server" Visible="false" />
        <asp:TabContainer ID="tabContainerMenu" runat="server" Visible="false" AutoPostBack="true" OnActiveTabChanged="TabContainerMenu_OnActiveTabChanged">
            <asp:TabPanel ID="tabSelsalixMenus" runat="server" HeaderText="Menus">
                <ContentTemplate>
                    <asp:CheckBox ID="chkAllRights" runat="server" Text="All" Visible="false" AutoPostBack="true" OnCheckedChanged="chkAllRights_CheckedChanged" />
                    <asp:DataGrid ID="grdControl" runat="server" AutoGenerateColumns="false">
                        <Columns>
                            <asp:TemplateColumn HeaderText="Id"><ItemTemplate><asp:Label ID="lblID" runat="server" Text='<%# Eval("Id") %>' /></ItemTemplate></asp:TemplateColumn>
                            <asp:TemplateColumn HeaderText="Menu"><ItemTemplate><asp:CheckBox ID="chkbox" runat="server" Text='<%# Eval("Name") %>' Checked='<%# Convert.ToBoolean(Eval("Selected")) %>' /></ItemTemplate></asp:TemplateColumn>
                            <asp:BoundColumn DataField="MenuId" HeaderText="Menu Id" />
                            <asp:TemplateColumn HeaderText="Favourite"><ItemTemplate><asp:CheckBox ID="chkboxFav" runat="server" Visible="false" Checked='<%# Eval("IsFavoriteMenu") != DBNull.Value && Convert.ToBoolean(Eval("IsFavoriteMenu")) %>' /></ItemTemplate></asp:TemplateColumn>
                        </Columns>
                    </asp:DataGrid>
                </ContentTemplate>
            </asp:TabPanel>
            <asp:TabPanel ID="tabMVPMenus" runat="server" HeaderText="MVP Menus" />
            <asp:TabPanel ID="tabProclaimzMenus" runat="server" HeaderText="Claims Menus">
                <ContentTemplate>
                    <asp:CheckBox ID="chkAllProclaimzMenu" runat="server" Text="All" Visible="false" AutoPostBack="true" OnCheckedChanged="chkAllProclaimzMenu_CheckedChanged" />
                    <asp:DataGrid ID="dgProClaimzMenu" runat="server" AutoGenerateColumns="false">
                        <Columns>
                            <asp:TemplateColumn HeaderText="Id"><ItemTemplate><asp:Label ID="menuId" runat="server" Text='<%# Eval("MenuId") %>' /></ItemTemplate></asp:TemplateColumn>
                            <asp:TemplateColumn HeaderText="Menu"><ItemTemplate><asp:CheckBox ID="chkbox" runat="server" Text='<%# Eval("MenuName") %>' Checked='<%# Convert.ToBoolean(Eval("IsSelected")) %>' /></ItemTemplate></asp:TemplateColumn>
                        </Columns>
                    </asp:DataGrid>
                </ContentTemplate>
            </asp:TabPanel>
            <asp:TabPanel ID="tabTemplateMasterMenu" runat="server" HeaderText="Templates">
                <ContentTemplate>
                    <asp:DataGrid ID="grdTemplateMasterMenu" runat="server" AutoGenerateColumns="false">
                        <Columns>
                            <asp:TemplateColumn HeaderText="Id"><ItemTemplate><asp:Label ID="Id" runat="server" Text='<%# Eval("Id") %>' /></ItemTemplate></asp:TemplateColumn>
                            <asp:TemplateColumn HeaderText="Template"><ItemTemplate><asp:CheckBox ID="chkboxTemp" runat="server" Text='<%# Eval("TemplateName") %>' /></ItemTemplate></asp:TemplateColumn>
                        </Columns>
                    </asp:DataGrid>
                </ContentTemplate>
            </asp:TabPanel>
        </asp:TabContainer>
    </form>
</body>
</html>
