<%@ Page Language="C#" AutoEventWireup="true" Inherits="APIDataExchange" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>API Data Exchange</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor" />
        <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblFromDate" runat="server" Text="From Month" />
        <asp:DropDownList ID="ddlFromDate" runat="server" />
        <asp:Label ID="lblToDate" runat="server" Text="To Month" />
        <asp:DropDownList ID="ddlToDate" runat="server" />
        <asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="btnUpload_Click" />
        <asp:Button ID="btnClose" runat="server" Text="Clear" OnClick="btnClose_Click1" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="lblMessage1" runat="server" />
    </form>
</body>
</html>
