<%@ Page Language="C#" AutoEventWireup="true" Inherits="ChampionshipReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Championship Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlScheme" runat="server" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" />
        <span id="lblMessage" runat="server"></span>
        <asp:GridView ID="dgChampionship" runat="server" AllowPaging="true" PageSize="20" OnPageIndexChanging="dgChampionship_PageIndexChanging" />
    </form>
</body>
</html>
