<%@ Page Language="C#" AutoEventWireup="true" Inherits="LiveDistributorUploadStatus" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Live Distributor Upload Status</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" OnClick="btnExcel_Click" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDistUS" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgDistUS" runat="server" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDistUS" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDistUS" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
