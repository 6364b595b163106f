<%@ Page Language="C#" AutoEventWireup="true" Inherits="ProductLaunchingReport" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Product Launching Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblBranch" runat="server" />
        <asp:DropDownList ID="ddlBranch" runat="server" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="ddlBrand" runat="server" />
        <asp:Label ID="lblSku" runat="server" />
        <asp:DropDownList ID="ddlSku" runat="server" />
        <asp:Label ID="lblYtdSku" runat="server" />
        <asp:DropDownList ID="ddlYtdSku" runat="server" />
        From Date
        <asp:TextBox ID="txtFromDt" runat="server" />
        To Date
        <asp:TextBox ID="txtToDt" runat="server" />
        Target From Date
        <asp:TextBox ID="txtTargerFromDate" runat="server" />
        Target To Date
        <asp:TextBox ID="txtTargetToDate" runat="server" />
        Target %
        <asp:TextBox ID="txtTargetPer" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" Visible="false" OnClick="btnExportToExcel_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add To Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblDataGrid" runat="server" />
    </form>
</body>
</html>
