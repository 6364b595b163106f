<%@ Page Language="C#" AutoEventWireup="true" Inherits="PackwiseSalesPlanning" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Packwise Sales Planning</title>
</head>
<body>
    <form id="form1" runat="server">
        To Date <asp:TextBox ID="lblToDt" runat="server" />
        No. of days <asp:TextBox ID="txtNoOfDays" runat="server" />
        Stock Norm(N) in days <asp:TextBox ID="txtStockNorms" runat="server" />
        Area <asp:TextBox ID="txtAreaName" runat="server" />
        <a href="#" onclick="window.open('ViewAreaTreeImage.aspx?parentName=PackwiseSalesPlanning&Id=&AreaId=' + encodeURIComponent(document.getElementById('txtAreaID').value), 'ViewAreaTreeImage', 'status=no,width=490,height=610,left=230,top=80'); return false;">Area</a>
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:Label ID="lblDist" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="ddlBrand" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:GridView ID="gvReportGrid" runat="server" OnRowDataBound="gvReportGrid_RowDataBound" />
    </form>
</body>
</html>
