<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.BranchDivisionItem" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Branch Division Item</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblBranch" runat="server" />
        <asp:DropDownList ID="cmbBranch" runat="server" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="cmbDivision" runat="server" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="cmbBrand" runat="server" />
        <asp:CheckBox ID="chkOwnItem" runat="server" Text="Own Items" AutoPostBack="true" OnCheckedChanged="chkOwnItem_CheckedChanged" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:LinkButton ID="lnkBtnBranchDivItem" runat="server" Text="Add" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgItem" />
        <asp:DataGrid ID="dgItem" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:BoundColumn DataField="ItemId" HeaderText="Id" />
                <asp:BoundColumn DataField="BranchName" />
                <asp:BoundColumn DataField="DivisionName" />
                <asp:BoundColumn DataField="ItemName" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgItem" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgItem" />
    </form>
</body>
</html>
