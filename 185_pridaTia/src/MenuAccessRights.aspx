<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.MenuAccessRights" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head><title>Menu Access Rights</title></head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblAccessFor" runat="server" Text="Access For" />
        <asp:DropDownList ID="cmbAccessFor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbAccessFor_SelectedIndexChanged" />
        <asp:Label ID="Label1" runat="server" Text="User" />
        <asp:DropDownList ID="ddlUser" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUser_SelectedIndexChanged" />
        <asp:CheckBox ID="chkMVP" runat="server" Text="Portal" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnBack" runat="server" Text="Back" Visible="false" OnClick="btnBack_Click" />
        <div id="outerDiv" runat="server">
        <asp:Label ID="lblSuccessMsg" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:TextBox ID="TextBox1" runat="server" Visible="false" />
        <table id="tblMenus" runat="server"><tr><td>
        <asp:CheckBox ID="chkAllRights" runat="server" Text="All" Visible="false" AutoPostBack="true" OnCheckedChanged="chkAllRights_CheckedChanged" />
        <asp:DataGrid ID="grdControl" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Id"><ItemTemplate><asp:Label ID="lblID" runat="server" Text='<%# Eval("Id") %>' /></ItemTemplate></asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Menu"><ItemTemplate><asp:CheckBox ID="chkbox" runat="server" Text='<%# Eval("Name") %>' Checked='<%# Convert.ToBoolean(Eval("Selected")) %>' /></ItemTemplate></asp:TemplateColumn>
                <asp:BoundColumn DataField="MenuId" HeaderText="Menu Id" />
                <asp:TemplateColumn HeaderText="Favourite"><ItemTemplate><asp:CheckBox ID="chkboxFav" runat="server" Visible="false" Checked='<%# Eval("IsFavoriteMenu") != DBNull.Value && Convert.ToBoolean(Eval("IsFavoriteMenu")) %>' /></ItemTemplate></asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        </td></tr></table>
        </div>
    </form>
</body>
</html>
