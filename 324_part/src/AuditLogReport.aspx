<%@ Page Language="C#" AutoEventWireup="true" Inherits="AuditLogReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Audit Log Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:DropDownList ID="ddlUserName" runat="server" />
        <asp:CheckBox ID="chkIsChild" runat="server" Text="Include Children" />
        <asp:CheckBox ID="chkShowAllUsers" runat="server" Text="Show All Users" />
        <asp:TextBox ID="txtIpAddress" runat="server" />
        <asp:DropDownList ID="ddlAction" runat="server">
            <asp:ListItem>All</asp:ListItem>
            <asp:ListItem>Insert</asp:ListItem>
            <asp:ListItem>Update</asp:ListItem>
            <asp:ListItem>Delete</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnDetailLog" runat="server" Text="Detail Log" Visible="false" OnClick="btnDetailLog_Click" />
        <asp:RadioButtonList ID="radioButtonLog" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="Summary" Selected="True">Summary Log</asp:ListItem>
            <asp:ListItem Value="Detail" Enabled="false">Detail Log</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Visible="false" OnClick="Export_Click" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Visible="false" OnClick="Text_Click" />
        <table>
            <tr id="rowSummary" runat="server">
                <td><asp:DataGrid ID="dgShortAuditLog" runat="server" PagerStyle-Visible="false" /></td>
            </tr>
            <tr id="rowNav" runat="server">
                <td>
                    <nav:DataGridNavigator ID="dgShortLeftNav" runat="server" DataGridName="dgShortAuditLog" OnCommand="dgShortLeftNav_Command" />
                    <nav:DataGridNavigator ID="dgShortCentreNav" runat="server" DataGridName="dgShortAuditLog" OnCommand="dgShortCentreNav_Command" />
                    <nav:DataGridNavigator ID="dgShortRightNav" runat="server" DataGridName="dgShortAuditLog" OnCommand="dgShortRightNav_Command" />
                </td>
            </tr>
        </table>
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgAuditLog" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgAuditLog" runat="server" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgAuditLog" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgAuditLog" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
