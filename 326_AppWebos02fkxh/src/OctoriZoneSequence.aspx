<%@ Page Language="C#" AutoEventWireup="true" Inherits="OctoriZoneSequence" %>
<!DOCTYPE html>
<html>
<head>
    <title>Octroi Zone Sequence</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblOctriZone" runat="server" />
        <asp:ListBox ID="lbItemSequence" runat="server" Rows="15" />
        <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
        <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
        <asp:Button ID="btnUpdateDisp" runat="server" Text="Display Order" OnClick="btnUpdateDisp_Click" />
        <asp:Button ID="btAdd" runat="server" Text="Save" OnClick="btAdd_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
