<%@ Page Language="C#" AutoEventWireup="false" Inherits="InsertTarget" %>
<!DOCTYPE html>
<html>
<head>
    <title>Insert Target</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblUOM" runat="server" />
        <asp:DropDownList ID="ddlUOM" runat="server" Visible="false" OnSelectedIndexChanged="ddlUOM_SelectedIndexChanged" />
        <asp:Panel ID="panelTable" runat="server" />
        <asp:Button ID="btUpdate" runat="server" Text="Update" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" CausesValidation="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
    </form>
</body>
</html>
