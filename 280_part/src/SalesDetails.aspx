<%@ Page Language="C#" AutoEventWireup="true" Inherits="SalesDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Sales Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblHeading" runat="server" />
        <asp:DropDownList ID="ddlSalesMan" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        From Date <asp:TextBox ID="lblFromDt" runat="server" />
        To Date <asp:TextBox ID="lblToDt" runat="server" />
        Area <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add To Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
