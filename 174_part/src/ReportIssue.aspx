<%@ Page Language="C#" AutoEventWireup="true" Inherits="_ReportIssue" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Report Issue</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:DropDownList ID="ddlType" runat="server">
            <asp:ListItem Value="Error">Error</asp:ListItem>
            <asp:ListItem Value="Data">Data</asp:ListItem>
            <asp:ListItem Value="Suggestion">Suggestion</asp:ListItem>
        </asp:DropDownList>
        <asp:TextBox ID="txtIssue" runat="server" TextMode="MultiLine" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:TextBox ID="txtRName" runat="server" />
        <asp:TextBox ID="txtEmailId" runat="server" />
        <asp:TextBox ID="txtPhno" runat="server" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
        <asp:Label ID="lblConfirm" runat="server" />
    </form>
</body>
</html>
