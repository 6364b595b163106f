<%@ Page Language="C#" AutoEventWireup="true" Inherits="LinkingHistoryReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Linking History Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:RadioButtonList ID="rbItemCustomerCriteria" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rbCriteria_SelectedIndexChanged">
            <asp:ListItem>Item</asp:ListItem>
            <asp:ListItem>Customer</asp:ListItem>
        </asp:RadioButtonList>
        <asp:RadioButtonList ID="rbLinkedNewCriteria" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rbCriteria2_SelectedIndexChanged">
            <asp:ListItem>Linked</asp:ListItem>
            <asp:ListItem>New</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Label ID="lblBranch" runat="server" />
        <asp:DropDownList ID="ddlBranch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBranch_SelectedIndexChanged" />
        <asp:Label ID="lblDist" runat="server" />
        <asp:DropDownList ID="ddlDist" runat="server" OnSelectedIndexChanged="ddlDist_SelectedIndexChanged" />
        From <asp:TextBox ID="txtFromDt" runat="server" OnTextChanged="txtFromDt_TextChanged" />
        To <asp:TextBox ID="txtToDt" runat="server" OnTextChanged="txtToDt_TextChanged" />
        Code <asp:TextBox ID="txtCode" runat="server" />
        Lag Days <asp:TextBox ID="txtLagdays" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExport" runat="server" Text="Export" Enabled="false" OnClick="btnExport_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" Enabled="false" OnClick="btnReset_Click" />
        <asp:Label ID="LblError" runat="server" ForeColor="Red" />
        <asp:DataGrid ID="dgLinkHistoryGrid" runat="server" AutoGenerateColumns="true" PagerStyle-Visible="false" OnItemDataBound="dgLinkHistoryGrid_ItemDataBound" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgLinkHistoryGrid" OnCommand="dgLeftNav_Command" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgLinkHistoryGrid" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgLinkHistoryGrid" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
