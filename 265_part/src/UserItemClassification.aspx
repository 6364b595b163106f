<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserItemClassification" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>User Item Classification</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hfID" runat="server" />
        User <asp:DropDownList ID="ddlUsers" runat="server" />
        Classification <asp:DropDownList ID="ddlClassification" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClassification_SelectedIndexChanged" />
        <asp:Label ID="lblClassificationValue" runat="server" Text="Classification Value" />
        <asp:DropDownList ID="ddlClassificationValue" runat="server" />
        <asp:Button ID="btSave" runat="server" Text="Add" OnClick="btSave_Click" />
        <asp:Button ID="btDelete" runat="server" Text="Delete" OnClick="btDelete_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
