<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashboardNewUI" %>
<!DOCTYPE html>
<html>
<head><title>Dashboard</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMessage" runat="server" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
    </form>
</body>
</html>
