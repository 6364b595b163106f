<%@ Page Language="C#" AutoEventWireup="true" Inherits="AdvancedOptions" %>
<!DOCTYPE html>
<html>
<head>
    <title>Advanced Options</title>
    <script type="text/javascript">
        function go(url) { window.location.href = url; }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Button ID="Button1" runat="server" Text="Back" OnClick="Button1_Click" />
        <a id="lblLink1" runat="server"></a>
        <asp:Button ID="btn1" runat="server" Text=">" Visible="false" />
        <a id="lblLink2" runat="server"></a>
        <asp:Button ID="btn2" runat="server" Text=">" Visible="false" />
        <a id="lblLink3" runat="server"></a>
        <asp:Label ID="lblPageHeader" runat="server" />
        <div id="inner" runat="server">
            <asp:Panel ID="panelButton" runat="server" />
        </div>
    </form>
</body>
</html>
