<%@ Page Language="C#" AutoEventWireup="true" Inherits="ViewAreaTree" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>View Area Tree</title>
</head>
<body>
    <form id="form1" runat="server">
        <a href="treeImgs/FetchedTree.xml">Area tree</a>
    </form>
</body>
</html>
