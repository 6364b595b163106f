<%@ Page Language="C#" AutoEventWireup="false" Inherits="CreatePlacementExcel" %>
<!DOCTYPE html>
<html>
<head><title>Create Placement Excel</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblHeading" runat="server" />
        <asp:Label ID="lblDistillery" runat="server" Text="Distillery" />
        <asp:DropDownList ID="ddlDistillery" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" />
    </form>
</body>
</html>
