<%@ Page Language="C#" AutoEventWireup="true" Inherits="LicenseExpired" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Licence Expired</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>Your licence has expired. Please contact your administrator to renew it.</p>
    </form>
</body>
</html>
