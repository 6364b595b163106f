<%@ Page Language="C#" AutoEventWireup="true" Inherits="CalenderApp.CalPop" %>
<!DOCTYPE html>
<html>
<head>
    <title>Calendar</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Calendar ID="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" />
    </form>
</body>
</html>
