<%@ Page Language="C#" AutoEventWireup="false" Inherits="ClientDetails" %>
<!DOCTYPE html>
<html>
<head><title>Client Details</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        Client <asp:TextBox ID="txtClientName" runat="server" />
        Alias <asp:TextBox ID="txtClientAlias" runat="server" />
        Area <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
    </form>
</body>
</html>
