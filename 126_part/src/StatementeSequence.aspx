<%@ Page Language="C#" AutoEventWireup="true" Inherits="StatementeSequence" %>
<!DOCTYPE html>
<html>
<head><title>Post Process Sequence</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ListBox ID="lblGraphSequence" runat="server" />
        <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
        <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
        <asp:Button ID="btnFinish" runat="server" Text="Finish" OnClick="btnFinish_Click" />
    </form>
</body>
</html>
