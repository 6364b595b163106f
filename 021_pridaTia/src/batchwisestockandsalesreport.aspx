<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.BatchwiseStockAndSalesReport" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Batch Wise Stock and Sales Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDist" runat="server" Text="Distributor :" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="Brand :" />
        <asp:DropDownList ID="ddlBrand" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBrand_SelectedIndexChanged" />
        <asp:Label ID="Label2" runat="server" Text="SKU :" />
        <asp:DropDownList ID="ddlSku" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:Label ID="Label3" runat="server" Text="From Date :" />
                <asp:TextBox ID="txtFromdt" runat="server" />
                <asp:CalendarExtender ID="CalFromDate" runat="server" TargetControlID="txtFromdt" Format="dd-MMM-yyyy" />
                <asp:Label ID="Label4" runat="server" Text="To Date :" />
                <asp:TextBox ID="txtTodt" runat="server" />
                <asp:CalendarExtender ID="CalToDate" runat="server" TargetControlID="txtTodt" Format="dd-MMM-yyyy" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btExcel" runat="server" Text="Export To Excel" OnClick="btExcel_Click" />
        <div id="DIV1" runat="server">
            <asp:UpdatePanel ID="UplStock" runat="server">
                <ContentTemplate>
                    <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgDistItemOpeningStock" />
                    <asp:DataGrid ID="dgDistItemOpeningStock" runat="server" PagerStyle-Visible="false" />
                    <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgDistItemOpeningStock" />
                    <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgDistItemOpeningStock" />
                </ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </form>
</body>
</html>
