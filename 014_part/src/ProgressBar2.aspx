<%@ Page Language="C#" AutoEventWireup="false" Inherits="ProgressBar2" %>
<!DOCTYPE html>
<html>
<head>
    <title>Progress Bar</title>
</head>
<body>
    <form id="Form1" runat="server">
        <div id="progressPanel">Please wait...</div>
    </form>
</body>
</html>
