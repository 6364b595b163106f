<%@ Page Language="C#" AutoEventWireup="true" Inherits="Hierarchylevel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Product Hierarchy</title>
    <script type="text/javascript">
        // A product picked in a level's box: its value is "ChildId|LevelId"; the next level's box is made for it.
        function SetItemID(sender, e) {
            document.getElementById('hdfCustomerid').value = e.get_value();
            __doPostBack('UpdatePanel2', e.get_value());
        }
        function ShowIcon() { }
        function hideIcon() { }
        function popup(url) { window.open(url, 'ItemDetails'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel2" runat="server" UpdateMode="Conditional" OnLoad="UpdatePanel2_Load">
            <ContentTemplate>
                <asp:Table ID="tblPanel" runat="server" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
