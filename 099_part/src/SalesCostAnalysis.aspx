<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="SalesCostAnalysis" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Sales Cost Analysis</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label runat="server" Text="Sales Cost Analysis" />
        <asp:Label ID="lblFromDate" runat="server" Text="From Month" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:Label ID="lblToDate" runat="server" Text="Year" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:Label ID="lblAbsPer" runat="server" Text="Absolute Percentage" />
        <asp:TextBox ID="txtAbsPer" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExcel_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:DataGrid ID="dgReportGrid" runat="server" AllowPaging="true" PageSize="10" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgLeftNav_Command" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
