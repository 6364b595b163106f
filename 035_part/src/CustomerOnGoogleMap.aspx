<%@ Page Language="C#" AutoEventWireup="true" Inherits="CustomerOnGoogleMap" %>
<!DOCTYPE html>
<html>
<head>
    <title>Customer On Google Map</title>
</head>
<body>
    <form id="Form1" runat="server">
        <div id="map"></div>
    </form>
    <script type="text/javascript">
        var customers = <%= MyCustomStringProp ?? "[]" %>;
        var list = document.createElement('ul');
        for (var i = 0; i < customers.length; i++) {
            var li = document.createElement('li');
            li.textContent = JSON.stringify(customers[i]);
            list.appendChild(li);
        }
        document.getElementById('map').appendChild(list);
    </script>
</body>
</html>
