<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorWeeklyTracker" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Weekly Tracker</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" /> <asp:DropDownList ID="ddlDistributor" runat="server" />
        Year <asp:DropDownList ID="ddlYear" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlYear_SelectedIndexChanged" />
        Month <asp:DropDownList ID="ddlMonth" runat="server" OnSelectedIndexChanged="ddlMonth_SelectedIndexChanged" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" Enabled="false" OnClick="btnExcel_Click" />
        <asp:Label ID="lblDistrictReport" runat="server" />
    </form>
</body>
</html>
