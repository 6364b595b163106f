<%@ Page Language="C#" AutoEventWireup="true" Inherits="OrgTree" %>
<!DOCTYPE html>
<html>
<head>
    <title>Organization Tree</title>
    <script type="text/javascript">
        function CheckboxClicked(e) { var t = e.target || e.srcElement; if (t && t.type == 'checkbox') document.forms[0].submit(); }
        function checkType6User() { alert('This user can not be selected.'); }
        function toCheck() { }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:TreeView ID="tvCategories" runat="server" ShowCheckBoxes="All" OnTreeNodeCheckChanged="tvCategories_CheckChanged" />
    </form>
</body>
</html>
