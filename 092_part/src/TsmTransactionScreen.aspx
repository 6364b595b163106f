<%@ Page Language="C#" AutoEventWireup="true" Inherits="TsmTransactionScreen" %>
<!DOCTYPE html>
<html>
<head>
    <title>TSM Transaction Screen</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblExecutive" runat="server" />
        <asp:DropDownList ID="ddlExecutive" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:DataGrid ID="dgOutletTransaction" runat="server" AutoGenerateColumns="true" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
