<%@ Page Language="C#" AutoEventWireup="true" Inherits="JALTELIOInventoryReorder" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Inventory Position in terms of days &amp; Reorder Level</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblTo" runat="server" Text="Date" />
        <asp:TextBox ID="txtDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtDate" Format="d-MMM-yyyy" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="ddlDivision" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnHidden" runat="server" style="display:none" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
