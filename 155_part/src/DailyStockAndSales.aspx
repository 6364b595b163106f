<%@ Page Language="C#" AutoEventWireup="true" Inherits="DailyStockAndSales" %>
<!DOCTYPE html>
<html>
<head>
    <title>Daily Stock And Sales</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        From Date <asp:TextBox ID="txtFromDate" runat="server" />
        To Date <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:CheckBoxList ID="ChkBrand" runat="server" />
        <asp:Label ID="lblItemSize" runat="server" />
        <asp:ListBox ID="lstItem" runat="server" SelectionMode="Multiple" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add To Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:GridView ID="gvReportGrid" runat="server" />
    </form>
</body>
</html>
