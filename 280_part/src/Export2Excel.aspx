<%@ Page Language="C#" AutoEventWireup="false" Inherits="Export2Excel" %>
<!DOCTYPE html>
<html>
<head><title>Export to Excel</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblHeading" runat="server" />
        <asp:Label ID="lblArea" runat="server" Text="ASM Area" />
        <asp:DropDownList ID="ddlAsmArea" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" />
    </form>
</body>
</html>
