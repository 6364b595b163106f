<%@ Page Language="C#" AutoEventWireup="true" Inherits="AssetActivityDetails" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset Activity Details</title>
</head>
<body>
    <form id="form1" runat="server">
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReportGrid" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
