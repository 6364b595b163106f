<%@ Page Language="C#" AutoEventWireup="true" Inherits="AssetActivityProvider" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset Activity Provider</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:CheckBoxList ID="chkUser" runat="server" />
        <asp:Button ID="btnAssign" runat="server" Text="Assign" OnClick="btnAssign_Click" />
        <asp:CheckBoxList ID="chkUserAllocated" runat="server" />
        <asp:Button ID="btnDeallocate" runat="server" Text="Deallocate" OnClick="btnDeallocate_Click" />
    </form>
</body>
</html>
