<%@ Page Language="C#" AutoEventWireup="false" Inherits="DataQCItemLinkTransMismatch" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Item Link Transaction Mismatch</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblState" runat="server" />
        <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        <asp:UpdatePanel ID="UplCustlink" runat="server"><ContentTemplate><asp:Label ID="lblErrorMsg" runat="server" /></ContentTemplate></asp:UpdatePanel>
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" OnClick="btnExcel_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Record" Visible="false" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgDiffReport" />
            <asp:DataGrid ID="dgDiffReport" runat="server" PagerStyle-Visible="false" />
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgDiffReport" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgDiffReport" />
        </div>
    </form>
</body>
</html>
