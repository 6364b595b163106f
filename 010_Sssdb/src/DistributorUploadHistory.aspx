<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorUploadHistory" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Upload History</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistibutor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:TextBox ID="txtDistERPCode" runat="server" AutoPostBack="true" OnTextChanged="txtDistERPCode_TextChanged" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" Enabled="false" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        Last invoice date: <asp:Label ID="lblLastInvoiceDate" runat="server" />
        Last import date: <asp:Label ID="lblLastImportDate" runat="server" />
        Last upload date: <asp:Label ID="lblLastUploadDate" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="errLbl" runat="server" />
    </form>
</body>
</html>
