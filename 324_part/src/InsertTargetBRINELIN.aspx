<%@ Page Language="C#" AutoEventWireup="false" Inherits="InsertTargetBRINELIN" %>
<!DOCTYPE html>
<html>
<head>
    <title>Target</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        <table>
            <tr><td>Jan</td><td><asp:TextBox ID="txtJan" runat="server" /></td></tr>
            <tr><td>Feb</td><td><asp:TextBox ID="txtFeb" runat="server" /></td></tr>
            <tr><td>Mar</td><td><asp:TextBox ID="txtMar" runat="server" /></td></tr>
            <tr><td>Apr</td><td><asp:TextBox ID="txtApr" runat="server" /></td></tr>
            <tr><td>May</td><td><asp:TextBox ID="txtMay" runat="server" /></td></tr>
            <tr><td>Jun</td><td><asp:TextBox ID="txtJun" runat="server" /></td></tr>
            <tr><td>Jul</td><td><asp:TextBox ID="txtJul" runat="server" /></td></tr>
            <tr><td>Aug</td><td><asp:TextBox ID="txtAug" runat="server" /></td></tr>
            <tr><td>Sep</td><td><asp:TextBox ID="txtSep" runat="server" /></td></tr>
            <tr><td>Oct</td><td><asp:TextBox ID="txtOct" runat="server" /></td></tr>
            <tr><td>Nov</td><td><asp:TextBox ID="txtNov" runat="server" /></td></tr>
            <tr><td>Dec</td><td><asp:TextBox ID="txtDec" runat="server" /></td></tr>
        </table>
        <asp:Button ID="btUpdate" runat="server" Text="Update" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
    </form>
</body>
</html>
