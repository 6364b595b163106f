<%@ Page Language="C#" AutoEventWireup="true" Inherits="AddEmailXml" %>
<!DOCTYPE html>
<html>
<head>
    <title>Add Email XML</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtQuery" runat="server" TextMode="MultiLine" Rows="10" Columns="100" />
        <asp:Button ID="btnExecute" runat="server" Text="Add Mails" OnClick="btnExecute_Click" />
        <asp:TextBox ID="txtSMSQuery" runat="server" TextMode="MultiLine" Rows="10" Columns="100" />
        <asp:Button ID="btnExecuteSMSXml" runat="server" Text="Add SMS" OnClick="btnExecuteSMSXml_Click" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
