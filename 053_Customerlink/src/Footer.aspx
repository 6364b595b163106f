<%@ Page Language="C#" AutoEventWireup="false" Inherits="Footer" %>
<!DOCTYPE html>
<html>
<head>
    <title>Footer</title>
</head>
<body>
    <form id="Form1" runat="server">
    </form>
</body>
</html>
