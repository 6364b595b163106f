<%@ Page Language="C#" AutoEventWireup="true" Inherits="ReturnDevice" %>
<!DOCTYPE html>
<html>
<head>
    <title>Return Device</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblRemark" runat="server" Text="Remark" />
        <asp:TextBox ID="txtRemark" runat="server" TextMode="MultiLine" />
        <asp:Button ID="btnReturn" runat="server" Text="Return" OnClick="btnReturn_Click" />
    </form>
</body>
</html>
