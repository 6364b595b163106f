<%@ Page Language="C#" AutoEventWireup="false" Inherits="InsertSale" %>
<!DOCTYPE html>
<html>
<head>
    <title>Primary Sale</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        Jan <asp:TextBox ID="txtJan" runat="server" />
        Feb <asp:TextBox ID="txtFeb" runat="server" />
        Mar <asp:TextBox ID="txtMar" runat="server" />
        Apr <asp:TextBox ID="txtApr" runat="server" />
        May <asp:TextBox ID="txtMay" runat="server" />
        Jun <asp:TextBox ID="txtJun" runat="server" />
        Jul <asp:TextBox ID="txtJul" runat="server" />
        Aug <asp:TextBox ID="txtAug" runat="server" />
        Sep <asp:TextBox ID="txtSep" runat="server" />
        Oct <asp:TextBox ID="txtOct" runat="server" />
        Nov <asp:TextBox ID="txtNov" runat="server" />
        Dec <asp:TextBox ID="txtDec" runat="server" />
        <asp:Button ID="btUpdate" runat="server" Text="Update" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
    </form>
</body>
</html>
