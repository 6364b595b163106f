<%@ Page Language="C#" AutoEventWireup="true" Inherits="ESpiritImportExcel" %>
<!DOCTYPE html>
<html>
<head>
    <title>ESpirit Import Excel</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
    </form>
</body>
</html>
