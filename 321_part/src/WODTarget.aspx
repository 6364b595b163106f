<%@ Page Language="C#" AutoEventWireup="true" Inherits="WODTarget" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>WOD Target</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlFY" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFY_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlMonth" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlMonth_SelectedIndexChanged" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate Template" OnClick="btnGenerate_Click" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
