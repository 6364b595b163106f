<%@ Page Language="C#" AutoEventWireup="true" Inherits="FavouriteSequencerOrder.FavouriteSequenceOrder" %>
<!DOCTYPE html>
<html>
<head>
    <title>Favourite Sequence</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblTitle" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="Favourite Reports" />
        <asp:ListBox ID="lbFavouriteSequence" runat="server" />
        <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
        <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
        <asp:Button ID="btnUpdateDisp" runat="server" Text="Display Order" OnClick="btnUpdateDisp_Click" />
        <asp:Button ID="btAdd" runat="server" Text="Save" OnClick="btAdd_Click" />
    </form>
</body>
</html>
