<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashboardSequence" %>
<!DOCTYPE html>
<html>
<head>
    <title>Dashboard Sequence</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ListBox ID="lbDashboardSequence" runat="server" Rows="10" />
        <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
        <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
        <asp:Button ID="btnUpdateDisp" runat="server" Text="Update Display Order" OnClick="btnUpdateDisp_Click" />
        <asp:Button ID="btAdd" runat="server" Text="Save" OnClick="btAdd_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
