<%@ Page Language="C#" AutoEventWireup="true" Inherits="WallBayReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Wall Bay Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlState" runat="server" />
        <asp:DropDownList ID="ddlFyear" runat="server" />
        <asp:DropDownList ID="ddlUOM" runat="server" />
        <asp:ListBox ID="lstbrand" runat="server" SelectionMode="Multiple" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:ImageButton ID="btExcel" runat="server" AlternateText="Excel" Enabled="false" OnClick="btExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="Label2" runat="server" />
    </form>
</body>
</html>
