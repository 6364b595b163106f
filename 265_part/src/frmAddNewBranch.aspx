<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmAddNewBranch" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Add Branch</title>
</head>
<body>
    <form id="form1" runat="server">
        Name <asp:TextBox ID="txtName" runat="server" />
        Alias <asp:TextBox ID="txtAlias" runat="server" />
        ERP Code <asp:TextBox ID="txtErpCode" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Save" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
    </form>
</body>
</html>
