<%@ Page Language="C#" AutoEventWireup="true" Inherits="FavouriteReportMailSentLog" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Favourite Report Mail Sent Log</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnReadXML" runat="server" Text="Read XML" OnClick="btnReadXML_Click" />
    </form>
</body>
</html>
