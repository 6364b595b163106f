<%@ Page Language="C#" AutoEventWireup="true" Inherits="Home" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Home</title>
    <script type="text/javascript">
        function closebar() { document.getElementById('unknownbar').style.display = 'none'; }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="unknownbar">
            <asp:LinkButton ID="lnkBtnUnknownParty" runat="server" OnClick="lnkBtnUnknownParty_Click" />
            <asp:LinkButton ID="lnkBtnUnknownItem" runat="server" OnClick="lnkBtnUnknownItem_Click" />
        </div>
        <asp:Label ID="lblDashBoard" runat="server" />
    </form>
</body>
</html>
