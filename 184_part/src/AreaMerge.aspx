<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmAreaMerge" %>
<!DOCTYPE html>
<html>
<head>
    <title>Area Merge</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlParent" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Merge" />
        <asp:Button ID="btnBack" runat="server" Text="Back" />
    </form>
</body>
</html>
