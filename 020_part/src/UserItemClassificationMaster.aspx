<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserItemClassificationMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>User Item Classification Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        User <asp:DropDownList ID="ddlUsers" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUsers_SelectedIndexChanged" />
        Classification <asp:DropDownList ID="ddlClassification" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClassification_SelectedIndexChanged" />
        <asp:Label ID="lblClassificationValue" runat="server" Text="Classification Value" />
        <asp:DropDownList ID="ddlClassificationValue" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClassificationValue_SelectedIndexChanged" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="Export" runat="server" Text="Export" Enabled="false" OnClick="Export_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgUserItemClassification" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgUserItemClassification" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgUserItemClassification" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgUserItemClassification" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
