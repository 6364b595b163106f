<%@ Page Language="C#" AutoEventWireup="true" Inherits="GraphTest" %>
<!DOCTYPE html>
<html>
<head><title>Graph Test</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
