<%@ Page Language="C#" AutoEventWireup="true" Inherits="CustomerAreaJumpingReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Area Jumping Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblUsers" runat="server" Text="User :" />
        <asp:DropDownList ID="ddlUsers" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:Button ID="btnGenrate" runat="server" Text="Generate" OnClick="btnGenrate_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        <asp:Button ID="btnAddToFavt" runat="server" Text="Add To Favourite" Enabled="false" OnClick="btnAddToFavt_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReportGrid" runat="server" AllowPaging="true" PageSize="50" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
