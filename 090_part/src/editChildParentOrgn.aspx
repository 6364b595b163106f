<%@ Page Language="C#" AutoEventWireup="true" Inherits="editChildParentOrgn" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Edit Parent</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="Label1" runat="server" Text="Organization type:" />
        <asp:Label ID="lblOrgType" runat="server" />
        <asp:Label ID="lblParent" runat="server" Text="Parent:" />
        <asp:DropDownList ID="ddlParent" runat="server" OnSelectedIndexChanged="ddlParent_SelectedIndexChanged" />
        <asp:Label ID="lblName" runat="server" Text="Name:" />
        <asp:Label ID="lblNameBind" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
