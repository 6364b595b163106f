<%@ Page Language="C#" AutoEventWireup="true" Inherits="Part321.TreeView" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Organisation Tree</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TreeView ID="trvOrg" runat="server" />
    </form>
</body>
</html>
