<%@ Page Language="C#" AutoEventWireup="true" Inherits="WeeklyReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Weekly Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:DropDownList ID="ddlSalesMan" runat="server" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClick="MyLnkButton_Click" />
        From <asp:TextBox ID="lblFromDt" runat="server" />
        To <asp:TextBox ID="lblToDt" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
