<%@ Page Language="C#" AutoEventWireup="true" Inherits="ManualSalesStock" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Manual Sales Stock</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:DropDownList ID="ddlSalesStock" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSalesStock_SelectedIndexChanged" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:GridView ID="gridSalesStock" runat="server" OnDataBound="gridSalesStock_DataBound" OnRowDataBound="gridSalesStock_RowDataBound" />
        <asp:Label ID="Label1" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    </form>
</body>
</html>
