<%@ Page Language="C#" AutoEventWireup="true" Inherits="SwapDevice" %>
<!DOCTYPE html>
<html>
<head>
    <title>Swap Device</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblUserFrom" runat="server" Text="User From:" />
        <asp:Label ID="lblUserFromName" runat="server" />
        <asp:Label ID="lblUserTo" runat="server" Text="User:" />
        <asp:DropDownList ID="ddlUserTo" runat="server" />
        <asp:Button ID="btnUserSwap" runat="server" Text="Swap User" OnClick="btnUserSwap_Click" />
        <asp:Label ID="LblDeviceFrom" runat="server" Text="Device From:" />
        <asp:Label ID="LblDeviceFromName" runat="server" />
        <asp:Label ID="LblDeviceTo" runat="server" Text="Device:" />
        <asp:DropDownList ID="ddlDeviceTo" runat="server" />
        <asp:Button ID="btnSwapDevice" runat="server" Text="Swap Device" OnClick="btnSwapDevice_Click" />
        <asp:Label ID="lblerror" runat="server" />
    </form>
</body>
</html>
