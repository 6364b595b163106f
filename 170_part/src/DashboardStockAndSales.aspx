<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashboardStockAndSales" %>
<!DOCTYPE html>
<html>
<head>
    <title>Dashboard Stock And Sales</title>
</head>
<body>
    <form id="frmDashboardStockAndSales" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="dashboardStockAndSalesId" runat="server" />
        <div id="panel_default" runat="server">
            <asp:DropDownList ID="ddlDistributorType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributorType_OnSelectedIndexChanged" />
            <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
            <asp:DropDownList ID="ddlUnit" runat="server" />
            <asp:DropDownList ID="ddlYear" runat="server" />
            <asp:ListBox ID="LisItemGroup" runat="server" SelectionMode="Multiple" />
            <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
            <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        </div>
        <div id="lblShowSelectedItem" runat="server">
            <asp:Label ID="lblT_OutletSeg" runat="server" Text="Outlet Segment: " /><asp:Label ID="lblOutletSeg" runat="server" />
            <asp:Label ID="lblT_Outlet" runat="server" Text="Distributors: " /><asp:Label ID="lblOutlet" runat="server" />
            <asp:Label ID="lblT_Uom" runat="server" Text="Unit: " /><asp:Label ID="lblUom" runat="server" />
            <asp:Label ID="lblT_Year" runat="server" Text="Year: " /><asp:Label ID="lblYear" runat="server" />
            <asp:Label ID="lblT_ProductLine" runat="server" Text="Product Line: " /><asp:Label ID="lblProductLine" runat="server" />
        </div>
        <asp:Label ID="lblMessage" runat="server" />
        <div id="divDisCount" runat="server"><asp:Label ID="lblDistCount" runat="server" /></div>
        <div id="DivExcel" runat="server"><asp:ImageButton ID="btExcel" runat="server" AlternateText="Excel" OnClick="btExcel_Click" /></div>
        <div id="divDashboardStockAndSales" runat="server">
            <div id="lstDisplay" runat="server">
                <asp:Button ID="btnOutletWiseSNS" runat="server" Text="Outlet Wise Stock And Sales" OnClick="btnOutletWiseSNS_Click" />
                <asp:Button ID="btnPlatformWiseAnalysis" runat="server" Text="Platform Wise Analysis" OnClick="btnPlatformWiseAnalysis_Click" />
                <asp:Button ID="btnProductLineAnalysis" runat="server" Text="Product Line Analysis" OnClick="btnProductLineAnalysis_Click" />
                <asp:Button ID="btnEndCustomerSegmentWiseAnalysis" runat="server" Text="End Customer Segment Wise Analysis" OnClick="btnEndCustomerSegmentWiseAnalysis_Click" />
            </div>
            <div id="divOutletWise" runat="server">
                <asp:GridView ID="gvOutletwise" runat="server" AllowPaging="true" PageSize="20" OnPageIndexChanging="gvOutletwise_PageIndexChanging" />
            </div>
            <div id="divOther" runat="server">
                <div id="divGraphForBrand" runat="server"></div>
                <asp:GridView ID="dgDashboardSnSDistributor" runat="server" AllowPaging="true" PageSize="20" OnPageIndexChanging="dgDashboardSnSDistributor_PageIndexChanging" />
            </div>
        </div>
    </form>
</body>
</html>
