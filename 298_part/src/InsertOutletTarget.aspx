<%@ Page Language="C#" AutoEventWireup="true" Inherits="InsertOutletTarget" %>
<!DOCTYPE html>
<html>
<head><title>Outlet Target</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        <table>
            <tr><th>Month</th><th>Target</th><th>Extra Scheme Rate</th></tr>
            <tr><td>Jan</td><td><asp:TextBox ID="txtJan" runat="server" /></td><td><asp:TextBox ID="txtJanESR" runat="server" /></td></tr>
            <tr><td>Feb</td><td><asp:TextBox ID="txtFeb" runat="server" /></td><td><asp:TextBox ID="txtFebESR" runat="server" /></td></tr>
            <tr><td>Mar</td><td><asp:TextBox ID="txtMar" runat="server" /></td><td><asp:TextBox ID="txtMarESR" runat="server" /></td></tr>
            <tr><td>Apr</td><td><asp:TextBox ID="txtApr" runat="server" /></td><td><asp:TextBox ID="txtAprESR" runat="server" /></td></tr>
            <tr><td>May</td><td><asp:TextBox ID="txtMay" runat="server" /></td><td><asp:TextBox ID="txtMayESR" runat="server" /></td></tr>
            <tr><td>Jun</td><td><asp:TextBox ID="txtJun" runat="server" /></td><td><asp:TextBox ID="txtJunESR" runat="server" /></td></tr>
            <tr><td>Jul</td><td><asp:TextBox ID="txtJul" runat="server" /></td><td><asp:TextBox ID="txtJulESR" runat="server" /></td></tr>
            <tr><td>Aug</td><td><asp:TextBox ID="txtAug" runat="server" /></td><td><asp:TextBox ID="txtAugESR" runat="server" /></td></tr>
            <tr><td>Sep</td><td><asp:TextBox ID="txtSep" runat="server" /></td><td><asp:TextBox ID="txtSepESR" runat="server" /></td></tr>
            <tr><td>Oct</td><td><asp:TextBox ID="txtOct" runat="server" /></td><td><asp:TextBox ID="txtOctESR" runat="server" /></td></tr>
            <tr><td>Nov</td><td><asp:TextBox ID="txtNov" runat="server" /></td><td><asp:TextBox ID="txtNovESR" runat="server" /></td></tr>
            <tr><td>Dec</td><td><asp:TextBox ID="txtDec" runat="server" /></td><td><asp:TextBox ID="txtDecESR" runat="server" /></td></tr>
        </table>
        <asp:Button ID="btUpdate" runat="server" Text="Update" OnClick="btUpdate_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
