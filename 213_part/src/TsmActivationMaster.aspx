<%@ Page Language="C#" AutoEventWireup="true" Inherits="TsmActivationMaster" %>
<!DOCTYPE html>
<html>
<head>
    <title>TSM Activation Master</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="ddlBrand" runat="server" />
        Activation <asp:DropDownList ID="ddlActivation" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:DataGrid ID="dgOutlet" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
