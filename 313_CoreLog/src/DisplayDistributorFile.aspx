<%@ Page Language="C#" AutoEventWireup="false" Inherits="DisplayDistributorFile" %>
<!DOCTYPE html>
<html>
<head>
    <title>Display Distributor File</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:RadioButtonList ID="RadioButtonList1" runat="server" AutoPostBack="true" RepeatDirection="Horizontal" OnSelectedIndexChanged="RadioButtonList1_SelectedIndexChanged">
            <asp:ListItem Text="Inspected File" Value="0" Selected="True" />
            <asp:ListItem Text="Backup File" Value="1" />
        </asp:RadioButtonList>
        <asp:Label ID="lblErroMessage" runat="server" />
        <asp:GridView ID="grdControl" runat="server" />
    </form>
</body>
</html>
