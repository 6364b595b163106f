<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorDayWiseDBDifference" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Distributor Day Wise Database Difference</title>
    <script type="text/javascript">
        function downloadDifferentialExcel(link) { document.getElementById('daywiseDifferenceDataId').value = link.id; document.getElementById('btnDownloadDifferential').click(); }
        function downloadConsolidatedDifferentialExcel() { document.getElementById('btnDownloadConsolidated').click(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" /> <asp:TextBox ID="txtDistributor" runat="server" ReadOnly="true" />
        File Type <asp:TextBox ID="txtFileType" runat="server" ReadOnly="true" />
        Consolidated Difference <asp:Label ID="txtConsolidatedDifference" runat="server" />
        <asp:HiddenField ID="daywiseDifferenceDataId" runat="server" />
        <asp:Button ID="btnDownloadDifferential" runat="server" Style="display:none" OnClick="DownloadDifferentialData" />
        <asp:Button ID="btnDownloadConsolidated" runat="server" Style="display:none" OnClick="DownloadConsolidatedDifferentialData" />
        <asp:DataGrid ID="dgDistributorDayWiseDBDifference" runat="server" />
    </form>
</body>
</html>
