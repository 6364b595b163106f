<%@ Page Language="C#" AutoEventWireup="true" Inherits="TableauPurchaseSalesDump" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Tableau Purchase Sales Dump</title>
</head>
<body>
    <form id="form1" runat="server">
        From date: <asp:TextBox ID="txtFromDate" runat="server" />
        To date: <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CheckBox ID="chkAllDivision" runat="server" Text="All divisions" AutoPostBack="true" OnCheckedChanged="chkAllDivision_CheckedChanged" />
        <asp:CheckBoxList ID="chkItemDivision" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
