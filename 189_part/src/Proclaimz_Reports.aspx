<%@ Page Language="C#" AutoEventWireup="true" Inherits="ProClaimzReports" %>
<!DOCTYPE html>
<html>
<head>
    <title>ProClaimz Reports</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="ProclaimReportsId" runat="server" Text="ProClaimz Reports" OnClick="ProclaimReportsId_Click" />
    </form>
</body>
</html>
