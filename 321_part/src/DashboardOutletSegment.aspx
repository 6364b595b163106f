<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashboardOutletSegment" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Dashboard Outlet Segment</title>
</head>
<body>
    <form id="frmDashboardOutletSegment" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="dashboardOutletSegmentId" runat="server" />
        <asp:Label ID="lblT_OutletSeg" runat="server" />
        <asp:Label ID="lblOutletSeg" runat="server" />
        <asp:Label ID="lblT_Outlet" runat="server" />
        <asp:Label ID="lblOutlet" runat="server" />
        <asp:Label ID="lblT_Platform" runat="server" />
        <asp:Label ID="lblPlatform" runat="server" />
        <asp:Label ID="lblT_Uom" runat="server" />
        <asp:Label ID="lblUom" runat="server" />
        <asp:Label ID="lblT_ProductLine" runat="server" />
        <asp:Label ID="lblProductLine" runat="server" />
        <asp:Label ID="lblT_Year" runat="server" />
        <asp:Label ID="lblYear" runat="server" />
        <div id="lblShowSelectedItem" runat="server">
        </div>
        <asp:Label ID="lblMessage" runat="server" />
        <div id="divDisCount" runat="server">
            <asp:Label ID="lblDistCount" runat="server" />
        </div>
        <div id="DivExcel" runat="server">
            <asp:ImageButton ID="btExcel" runat="server" AlternateText="Export To Excel" OnClick="btExcel_Click" />
        </div>
        <asp:DropDownList ID="ddlDistributorType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributorType_OnSelectedIndexChanged" />
        <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        <div id="idBrand" runat="server">
            <asp:ListBox ID="lstBrand" runat="server" SelectionMode="Multiple" />
        </div>
        <asp:DropDownList ID="ddlUnit" runat="server" />
        <asp:ListBox ID="LisItemGroup" runat="server" SelectionMode="Multiple" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <div id="panel_default" runat="server">
        </div>
        <div id="divDashboardOutletSegment" runat="server">
            <asp:Button ID="btnOutletSegmentListing" runat="server" Text="Outlet Segment Listing" OnClick="btnOutletSegmentListing_Click" />
            <asp:Button ID="btnYTDSalesAnalysis" runat="server" Text="YTD Sales Analysis" OnClick="btnYTDSalesAnalysis_Click" />
        </div>
        <div id="lstDisplay" runat="server">
        </div>
        <div id="divTable" runat="server">
            <asp:GridView ID="dgDashboardOutletSegment" runat="server" AllowPaging="true" OnPageIndexChanging="gvData_PageIndexChanging" />
        </div>
        <div id="divGraph" runat="server">
            <asp:GridView ID="gvGraph" runat="server" />
        </div>
        <div id="divOther" runat="server">
        </div>
    </form>
</body>
</html>
