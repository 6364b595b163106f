<%@ Page Language="C#" AutoEventWireup="true" Inherits="DepotStockReport" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Depot Stock Report</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblHeading" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblStockOnDate" runat="server" Text="Stock As On" />
        <asp:TextBox ID="lblAsOnDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="lblAsOnDt" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add To Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:Label ID="Label3" runat="server" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
