<%@ Page Language="C#" AutoEventWireup="true" Inherits="HierarchyLevelSequence" %>
<!DOCTYPE html>
<html>
<head>
    <title>Hierarchy Level Sequence</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:RadioButton ID="rbArea" runat="server" GroupName="Hierarchy" Text="Area" Checked="true" AutoPostBack="true" OnCheckedChanged="rbArea_CheckedChanged" />
        <asp:RadioButton ID="rbProduct" runat="server" GroupName="Hierarchy" Text="Product" AutoPostBack="true" OnCheckedChanged="rbProduct_CheckedChanged" />
        <asp:ListBox ID="lbAreaSequence" runat="server" Rows="10" />
        <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
        <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
        <asp:Button ID="btAdd" runat="server" Text="Save" OnClick="btAdd_Click" />
        <asp:TextBox ID="txtAreaLevel" runat="server" />
        <asp:Button ID="btnLevelAdd" runat="server" Text="Add Level" OnClick="btnLevelAdd_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
