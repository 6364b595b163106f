<%@ Page Language="C#" AutoEventWireup="true" Inherits="TorrarixUtilities" %>
<!DOCTYPE html>
<html>
<head>
    <title>Torrarix Utilities</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblHeading" runat="server" />
        <asp:CheckBoxList ID="cblistProcessFlow" runat="server">
            <asp:ListItem Value="1" Text="Import and create outlets" />
            <asp:ListItem Value="2" Text="Upload areas" />
            <asp:ListItem Value="3" Text="Upload outlets" />
            <asp:ListItem Value="4" Text="Download orders" />
            <asp:ListItem Value="5" Text="Upload fulfilled orders" />
        </asp:CheckBoxList>
        <asp:Button ID="btnSync" runat="server" Text="Sync" OnClick="btnSync_Click" />
    </form>
</body>
</html>
