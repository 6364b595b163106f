<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashBoardAssign" %>
<!DOCTYPE html>
<html>
<head>
    <title>Dashboard Assign</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:CheckBoxList ID="chkDashboard" runat="server" />
        <asp:Label ID="lblError" runat="server" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
