<%@ Page Language="C#" AutoEventWireup="true" Inherits="PackwiseAvailabilityReport" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Packwise Availability Report</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblErrorMessage" runat="server" />
        From <asp:TextBox ID="txtFromDt" runat="server" />
        To <asp:TextBox ID="txtToDt" runat="server" />
        <asp:Label ID="lblExecutive" runat="server" />
        <asp:DropDownList ID="ddlUser" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUser_SelectedIndexChanged" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="ddlBrand" runat="server" />
        <asp:Label ID="lblCustClass" runat="server" />
        <asp:DropDownList ID="ddlCustClass" runat="server" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" Visible="false" OnClick="btnExportToExcel_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add To Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:Label ID="lblDataGrid" runat="server" />
    </form>
</body>
</html>
