<%@ Page Language="C#" AutoEventWireup="true" Inherits="AreaLevelListing" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Area Level Sequence</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblTitle" runat="server" />
        <asp:Label ID="lblArea" runat="server" />
        <asp:ListBox ID="lbAreaLevel" runat="server" Rows="10" OnSelectedIndexChanged="lbAreaLevel_SelectedIndexChanged" />
        <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
        <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
        <asp:Button ID="btAdd" runat="server" Text="Save" OnClick="btAdd_Click" />
        <asp:Button ID="btnUpdateDisp" runat="server" Text="Change Display Order" OnClick="btnUpdateDisp_Click" />
        <asp:Button ID="btnAddLevel" runat="server" Text="Add Level" OnClick="btnAddLevel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
