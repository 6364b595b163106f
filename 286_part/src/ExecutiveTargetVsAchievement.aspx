<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExecutiveTargetVsAchievement" %>
<!DOCTYPE html>
<html>
<head>
    <title>Executive Target Vs Achievement</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnExecutiveTargetVsAchievement" runat="server" Text="Executive Target Vs Achievement" OnClick="btnExecutiveTargetVsAchievement_Click" />
        <asp:Button ID="btnThroughputAnalysis" runat="server" Text="Throughput Analysis" OnClick="btnThroughputAnalysis_Click" />
        <asp:Button ID="btnDistributorPerformance" runat="server" Text="Distributor Performance" OnClick="btnDistributorPerformance_Click" />
        <asp:HiddenField ID="hidtab" runat="server" Value="1" />
        <div id="divControlFilter" runat="server">
            <asp:DropDownList ID="ddlMonthYear" runat="server" />
            <asp:CheckBox ID="chkOwnedBrands" runat="server" Text="Owned Brands" Checked="true" AutoPostBack="true" OnCheckedChanged="chkOwnedBrands_CheckChanged" />
            <asp:DropDownList ID="ddlBrand" runat="server" />
            <div id="divUser" runat="server">
                <asp:TextBox ID="txtParent" runat="server" />
                <asp:TextBox ID="txtUserID" runat="server" />
            </div>
            <div id="divArea" runat="server" style="display:none">
                <asp:TextBox ID="txtAreaName" runat="server" />
                <asp:TextBox ID="txtAreaID" runat="server" />
            </div>
            <div id="divDistributor" runat="server" style="display:none">
                <asp:Button ID="btnGetDistributor" runat="server" Text="Get Distributor" OnClick="btnGetDistributor_Click" />
                <asp:DropDownList ID="ddlDistributor" runat="server" />
            </div>
            <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
            <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" />
        </div>
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:GridView ID="dgTargetVsAchievement" runat="server" AllowPaging="true" PageSize="20" OnPageIndexChanging="dgDashboardReport_PageIndexChanging" />
    </form>
</body>
</html>
