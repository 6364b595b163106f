<%@ Page Language="C#" AutoEventWireup="false" Inherits="MainForm" %>
<%@ Register Assembly="skmMenu" Namespace="skmMenu" TagPrefix="skm" %>
<!DOCTYPE html>
<html>
<head><title>Main Form</title></head>
<body>
    <form id="Form1" runat="server">
        <skm:Menu ID="Menu1" runat="server" />
    </form>
</body>
</html>
