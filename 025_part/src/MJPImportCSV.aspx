<%@ Page Language="C#" AutoEventWireup="true" Inherits="MJPImportCSV" %>
<!DOCTYPE html>
<html>
<head>
    <title>MJP Import CSV</title>
    <script type="text/javascript">
        // Opens the template links that btnDownload_Click adds.
        function DownloadFiles() {
            var links = document.getElementsByTagName("a");
            for (var i = 0; i < links.length; i++)
                if (links[i].getAttribute("href").indexOf("ManualExcelsheet/") == 0) links[i].click();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:RadioButton ID="radioButtonWeekDayWise" runat="server" GroupName="PlanType" Text="Week Day Wise" />
        <asp:RadioButton ID="radioButtonDateWise" runat="server" GroupName="PlanType" Text="Date Wise" />
        <asp:Button ID="btnDownload" runat="server" Text="Download Template" OnClick="btnDownload_Click" />
        <asp:PlaceHolder ID="downloadLinksPlaceholder" runat="server" />
        <asp:FileUpload ID="fupImportCSV" runat="server" />
        <asp:Button ID="btnValidateImport" runat="server" Text="Validate And Import" OnClick="btnValidateImport_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <div id="listContainer" runat="server"></div>
    </form>
</body>
</html>
