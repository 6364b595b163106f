<%@ Page Language="C#" AutoEventWireup="false" Inherits="OrganizationLevel" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Organization Level</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDivision" runat="server" Text="Division" />
        <asp:DropDownList ID="ddlDivision" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDivision_SelectedIndexChanged" />
        <asp:Label ID="lblParent" runat="server" Text="Parent" />
        <asp:DropDownList ID="ddlParent" runat="server" />
        <asp:Label ID="lblLevel" runat="server" Text="Level" />
        <asp:DropDownList ID="ddlLevel" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="Name" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnOrgTree" runat="server" Text="Organization Tree" Visible="false" />
        <asp:Button ID="btnOrgLevel" runat="server" Text="Organization Level" Visible="false" />
        <asp:Button ID="btnSelectedRecord0" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdOrganisationLevel" />
            <asp:DataGrid ID="grdOrganisationLevel" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" PagerStyle-Visible="false">
                <Columns>
                    <asp:BoundColumn DataField="ChildName" HeaderText="Name" />
                    <asp:BoundColumn DataField="ParentName" HeaderText="Parent" />
                    <asp:BoundColumn DataField="DIVISION" HeaderText="Division" />
                    <asp:BoundColumn DataField="ChildLevel" HeaderText="Level" />
                    <asp:BoundColumn DataField="DispOrder" HeaderText="Display Order" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdOrganisationLevel" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdOrganisationLevel" />
        </div>
    </form>
</body>
</html>
