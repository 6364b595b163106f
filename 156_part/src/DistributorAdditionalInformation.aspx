<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorAdditionalInformation" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Distributor Additional Information</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="errLabel" runat="server" />
        <table>
            <tr><td>Client Id</td><td><asp:TextBox ID="txtClientId" runat="server" /></td></tr>
            <tr><td>Warehouse Id</td><td><asp:TextBox ID="txtWareHouseId" runat="server" /></td></tr>
            <tr><td>Login Id</td><td><asp:TextBox ID="txtLoginId" runat="server" /></td></tr>
            <tr><td>Password</td><td><asp:TextBox ID="txtPass" runat="server" /></td></tr>
        </table>
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
