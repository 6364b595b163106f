<%@ Page Language="C#" AutoEventWireup="true" Inherits="ColumnSequence" %>
<!DOCTYPE html>
<html>
<head>
    <title>Column Sequence</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblColumnList" runat="server" Text="Columns" />
        <asp:ListBox ID="lstColumnList" runat="server" Rows="10" />
        <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
        <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
        <asp:Button ID="btnFinish" runat="server" Text="Finish" OnClick="btnFinish_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
