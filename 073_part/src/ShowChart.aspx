<%@ Page Language="C#" AutoEventWireup="true" Inherits="ShowChart" %>
<!DOCTYPE html>
<html>
<head>
    <title>Show Chart</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="cmbSKU" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbSKU_SelectedIndexChanged" />
        <asp:ListBox ID="lstItems" runat="server" SelectionMode="Multiple" OnSelectedIndexChanged="lstItems_SelectedIndexChanged" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Image ID="Image1" runat="server" />
        <div id="thumbNail" runat="server"></div>
    </form>
</body>
</html>
