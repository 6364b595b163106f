<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashboardTabExec" %>
<!DOCTYPE html>
<html>
<head>
    <title>Dashboard Tab</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlState" runat="server" />
        <asp:DropDownList ID="ddlWallbayInstalled" runat="server">
            <asp:ListItem Value="">Wallbay Installed</asp:ListItem>
            <asp:ListItem Value="1">Yes</asp:ListItem>
            <asp:ListItem Value="0">No</asp:ListItem>
        </asp:DropDownList>
        <asp:ListBox ID="lstbrand" runat="server" SelectionMode="Multiple" />
        <asp:DropDownList ID="ddlFlavour" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" OnClick="btnExportToExcel_Click" />
        <asp:GridView ID="gvExecData" runat="server" AllowPaging="true" PageSize="20" OnPageIndexChanging="gvExecData_PageIndexChanging" />
    </form>
</body>
</html>
