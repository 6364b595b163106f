<%@ Page Language="C#" AutoEventWireup="true" Inherits="ImportOneDistributorIFIAndDiff" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Import One Distributor IFI And Differential</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Button ID="btnRunIFI" runat="server" Text="Run IFI" OnClick="btnRunIFI_Click" />
        <asp:Button ID="btnShowIFILog" runat="server" Text="Show IFI Log" OnClick="btnShowIFILog_Click" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Button ID="btnImport" runat="server" Text="Import" Enabled="false" />
        <asp:Label ID="lblProgressMessage" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:DataGrid ID="dgIssueGrid" runat="server" />
        <asp:TextBox ID="txtFileDisplay" runat="server" TextMode="MultiLine" Visible="false" />
    </form>
</body>
</html>
