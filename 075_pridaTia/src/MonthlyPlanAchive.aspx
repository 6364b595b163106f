<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.MonthlyPlanAchive" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Monthly Plan Achievement</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <asp:Label ID="lblName" runat="server" />
                <asp:DropDownList ID="ddlUserList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUserList_SelectedIndexChanged" />
                <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" />
                <asp:TextBox ID="txtAreaName" runat="server" />
                <asp:TextBox ID="txtAreaID" runat="server" />
                <asp:Label ID="lblCustClass" runat="server" />
                <asp:DropDownList ID="ddlCustomerClass" runat="server" />
                <asp:Label ID="lblBrand" runat="server" />
                <asp:DropDownList ID="ddlBrand" runat="server" />
                <asp:Label ID="lblMonth" runat="server" Text="Month :" />
                <asp:DropDownList ID="ddlMonth" runat="server" />
                <asp:Label ID="lblYear" runat="server" Text="Year :" />
                <asp:DropDownList ID="ddlYear" runat="server" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" OnClick="btnDisplay_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" Visible="false" OnClick="btnExcel_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add To Favourites" Visible="false" OnClick="btnAddFavourite_Click" />
        <asp:DataGrid ID="dgMonthlyPlanAchive" runat="server" OnItemDataBound="dgMonthlyPlanAchive_ItemDataBound" />
        <asp:Label ID="lblDisplay" runat="server" />
        <asp:DataGrid ID="dgTable1" runat="server" />
        <asp:DataGrid ID="dgTable2" runat="server" OnItemDataBound="dgTable2_ItemDataBound" />
    </form>
</body>
</html>
