<%@ Page Language="C#" AutoEventWireup="true" Inherits="AreaSequence" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Area Sequence</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblAreaLevel" runat="server" />
        <asp:DropDownList ID="cmbLevel" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbLevel_SelectedIndexChanged" />
        <asp:Label ID="lblAreaList" runat="server" />
        <asp:ListBox ID="lbAreaSequence" runat="server" Rows="15" />
        <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
        <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
        <asp:Button ID="btnUpdateDisp" runat="server" Text="Display Order" OnClick="btnUpdateDisp_Click" />
        <asp:Button ID="btAdd" runat="server" Text="Save" OnClick="btAdd_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
