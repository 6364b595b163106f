<%@ Page Language="C#" AutoEventWireup="true" Inherits="SubMenu" %>
<!DOCTYPE html>
<html>
<head>
    <title>SubMenu</title>
    <script type="text/javascript">
        function go(url) { window.location.href = url; }
        function imageClick(id, name) {
            document.getElementById('hdnImageId').value = id;
            document.getElementById('hdnImageName').value = name;
            document.getElementById('btn_Image').click();
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <a id="lblMenu" runat="server"></a>
        <asp:Button ID="btn1" runat="server" Text=">" Visible="false" />
        <a id="lblLink2" runat="server"></a>
        <asp:Button ID="btn2" runat="server" Text=">" Visible="false" />
        <a id="lblLink3" runat="server"></a>
        <asp:Button ID="btn3" runat="server" Text=">" Visible="false" />
        <asp:Label ID="lblPageHeader" runat="server" />
        <div id="btnDiv" runat="server"></div>
        <input type="hidden" id="hdnImageId" runat="server" />
        <input type="hidden" id="hdnImageName" runat="server" />
        <asp:ImageButton ID="btn_Image" runat="server" style="display:none" OnClick="DynamicButton_Click" />
    </form>
</body>
</html>
