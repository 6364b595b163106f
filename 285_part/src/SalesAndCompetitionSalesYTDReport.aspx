<%@ Page Language="C#" AutoEventWireup="true" Inherits="SalesAndCompetitionSales" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Sales And Competition Sales YTD Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlBrand" runat="server" />
        <asp:DropDownList ID="ddlItemType" runat="server" />
        <asp:DropDownList ID="ddlItemSubGroup" runat="server" />
        <asp:DropDownList ID="ddlUOM" runat="server" />
        From <asp:TextBox ID="txtFromDt" runat="server" />
        To <asp:TextBox ID="txtToDt" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:Button ID="btnGenerate" runat="server" Text="YTD Report" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnGenerate0" runat="server" Text="Daily Order Data" OnClick="btnGenerate0_Click" />
        <asp:Button ID="btnGenerateExcel" runat="server" Text="YTD Report To Excel" OnClick="btnGenerateExcel_Click" />
        <asp:Button ID="btnGenerateDailyExcel" runat="server" Text="Daily Order Data To Excel" OnClick="btnGenerateDailyExcel_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" OnClick="Export_Click" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" OnClick="Text_Click" />
        <asp:Label ID="lblMsg" runat="server" />
        <asp:Label ID="Label4" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
