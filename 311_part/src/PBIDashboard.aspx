<%@ Page Language="C#" AutoEventWireup="true" Inherits="PBIDashboard" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Power BI Dashboard</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <asp:HiddenField ID="hdfUser" runat="server" />
        <asp:Button ID="btnPostLink" runat="server" Text="Post" OnClick="btnPostLink_Click" />
    </form>
</body>
</html>
