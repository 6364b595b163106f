<%@ Page Language="C#" AutoEventWireup="true" Inherits="CustomersOnMap" %>
<!DOCTYPE html>
<html>
<head>
    <title>Customers On Map</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
