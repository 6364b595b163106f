<%@ Page Language="C#" AutoEventWireup="true" Async="true" Inherits="DepletionDataDump" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Depletion Data Dump</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="DepletionDataDumpId" runat="server" Value="DepletionDataDump" />
        From Date: <asp:TextBox ID="txtFromDate" runat="server" />
        To Date: <asp:TextBox ID="txtToDate" runat="server" />
        Distributor: <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        Separator: <asp:TextBox ID="txtSeperator" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Button ID="btnExport" runat="server" Text="Export to Excel" OnClick="btnExport_Click" />
        <asp:Button ID="btnCSV" runat="server" Text="Export to CSV" OnClick="btnCSV_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblCriteria" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
