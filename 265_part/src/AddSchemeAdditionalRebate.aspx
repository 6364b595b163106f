<%@ Page Language="C#" AutoEventWireup="true" Inherits="AddSchemeAdditionalRebate" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Add Contribution Item</title>
    <script type="text/javascript">
        function OnTreeClick(evt) {
            var src = evt.target || evt.srcElement;
            if (src.type != 'checkbox') return;
            var table = src; while (table && table.tagName != 'TABLE') table = table.parentNode;
            var children = table && table.nextElementSibling;
            if (children && children.tagName != 'TABLE') { var boxes = children.getElementsByTagName('input'); for (var i = 0; i < boxes.length; i++) boxes[i].checked = src.checked; }
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblHeading" runat="server" />
        <asp:TreeView ID="tvBrand" runat="server" ShowCheckBoxes="All" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
