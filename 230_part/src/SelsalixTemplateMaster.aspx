<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelsalixTemplateMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server" id="Head1">
    <title>Template Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblName" runat="server" Text="Template Name" /> <asp:TextBox ID="txtName" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgTemplateMasters" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgTemplateMasters" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgTemplateMasters" />
        <asp:DataGrid ID="dgTemplateMasters" runat="server" />
    </form>
</body>
</html>
