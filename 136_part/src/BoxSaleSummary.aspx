<%@ Page Language="C#" AutoEventWireup="true" Inherits="UnknownPartyList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Unknown Party List</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add To Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
