<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorwiseQualityCheckReport" %>
<html>
<head runat="server"><title>Distributorwise Quality Check Report</title></head>
<body>
<form id="form1" runat="server">
    <asp:Button ID="btnPurchaseAvg" runat="server" Text="Purchase Average Wise" OnClick="btnPurchaseAvg_Click" />
    <asp:Button ID="btnPurchaseSKU" runat="server" Text="Purchase SKU Wise" OnClick="btnPurchaseSKU_Click" />
    <asp:Button ID="btnPriVsSecSKU" runat="server" Text="Primary Vs Secondary SKU Wise" OnClick="btnPriVsSecSKU_Click" />
    <asp:Button ID="btnClsoingSKU" runat="server" Text="Closing Stock SKU Wise" OnClick="btnClsoingSKU_Click" />
    <asp:Button ID="btnSaleAVG" runat="server" Text="Sales Average Wise" OnClick="btnSaleAVG_Click" />
    <asp:Button ID="btnSaleSKU" runat="server" Text="Sales SKU Wise" OnClick="btnSaleSKU_Click" />
    <asp:Button ID="btnSaleCustmer" runat="server" Text="Sales Customer Wise" OnClick="btnSaleCustmer_Click" />
    <asp:HiddenField ID="DistriwiseQualityCheckReportId" runat="server" />
    <h3><asp:Label ID="lblReportName" runat="server" /></h3>
    <div id="idDistriwiseQualityCheckReports" runat="server" style="display:none">
        Distributor <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        Branch <asp:ListBox ID="lstBranch" runat="server" SelectionMode="Multiple" />
        Executive <asp:ListBox ID="lstExecutive" runat="server" SelectionMode="Multiple" />
        Division <asp:ListBox ID="lstDivison" runat="server" SelectionMode="Multiple" />
        Brand <asp:ListBox ID="lstBrand" runat="server" SelectionMode="Multiple" />
        UOM <asp:DropDownList ID="ddlUOM" runat="server" />
        Compare <asp:DropDownList ID="ddlCompare" runat="server">
            <asp:ListItem Value="1" Text="Company Dispatch Vs Sales" />
            <asp:ListItem Value="2" Text="Distributor Purchase Vs Sales" />
        </asp:DropDownList>
        From Date <asp:TextBox ID="txtFromDate" runat="server" />
        To Date <asp:TextBox ID="txtToDate" runat="server" />
        Threshold (%) <asp:TextBox ID="txtThreshold" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:ImageButton ID="btnExport" runat="server" AlternateText="Export" OnClick="btnExport_Click" />
        <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add To Favourite" Visible="false" />
    </div>
    <asp:Label ID="lblErrorMsg" runat="server" />
    <asp:Label ID="lblReport" runat="server" />
    <asp:Label ID="lblCriteria" runat="server" />
    <asp:Label ID="lblCount" runat="server" Text="No. Of Records:" />
    <asp:GridView ID="dgDistQualityCheckReport" runat="server" AllowPaging="true" PageSize="20"
        OnRowDataBound="dgDistQualityCheckReport_RowDataBound" OnPageIndexChanging="dgDistQualityCheckReport_PageIndexChanging" />
</form>
</body>
</html>
