<%@ Page Language="C#" AutoEventWireup="true" Inherits="WODTargetBrand" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>WOD Target Brand</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblFY" runat="server" Text="Fiscal Year" />
        <asp:DropDownList ID="ddlFY" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFY_SelectedIndexChanged" />
        <asp:Label ID="lblMonth" runat="server" Text="Month" />
        <asp:DropDownList ID="ddlMonth" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlMonth_SelectedIndexChanged" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate Template" OnClick="btnGenerate_Click" />
        <asp:Label ID="Label1" runat="server" Text="File" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
