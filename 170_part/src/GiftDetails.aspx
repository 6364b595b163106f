<%@ Page Language="C#" AutoEventWireup="true" Inherits="GiftDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Gift Details</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblTitle" runat="server" />
        Gift Name <asp:TextBox ID="txtName" runat="server" />
        <asp:Button ID="btAdd" runat="server" Text="Update" Enabled="false" OnClick="btAdd_Click" />
        <asp:Button ID="btDelete" runat="server" Text="Delete" Enabled="false" OnClick="btDelete_Click" />
        <asp:Button ID="btCancel" runat="server" Text="Cancel" OnClick="btCancel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
