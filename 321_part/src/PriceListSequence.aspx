<%@ Page Language="C#" AutoEventWireup="true" Inherits="PriceListSequence" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Price List Sequence</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblItemList" runat="server" />
        <asp:ListBox ID="lbPriceListSequence" runat="server" Rows="10" />
        <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
        <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
        <asp:Button ID="btAdd" runat="server" Text="Save" OnClick="btAdd_Click" />
        <asp:Button ID="btnUpdateDisp" runat="server" Text="Change Display Order" OnClick="btnUpdateDisp_Click" />
        <asp:Button ID="btnUpdatePriceList" runat="server" Text="Update Price List" OnClick="btnUpdatePriceList_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="errLbl" runat="server" />
    </form>
</body>
</html>
