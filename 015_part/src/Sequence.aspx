<%@ Page Language="C#" AutoEventWireup="false" Inherits="Sequence" %>
<!DOCTYPE html>
<html>
<head>
    <title>Size Sequence</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ListBox ID="lstSize" runat="server" Rows="15" />
        <asp:Button ID="Button1" runat="server" Text="Up" />
        <asp:Button ID="Button2" runat="server" Text="Down" />
        <asp:Button ID="btnSave" runat="server" Text="Save" />
    </form>
</body>
</html>
