<%@ Page Language="C#" AutoEventWireup="true" Inherits="CustomerLinkAuto" %>
<!DOCTYPE html>
<html>
<head>
    <title>Auto Customer Link</title>
    <script type="text/javascript">
        // A customer log's suggestions (CustomerLogDetails), shown under the list; a choice is kept by LinkedCustomerVerify.
        function callPage(method, args, done) {
            var xhr = new XMLHttpRequest();
            xhr.open("POST", "CustomerLinkAuto.aspx/" + method, true);
            xhr.setRequestHeader("Content-Type", "application/json; charset=utf-8");
            xhr.onload = function () { if (done) done(JSON.parse(xhr.responseText).d); };
            xhr.send(JSON.stringify(args));
        }
        function GetCustomerLogDetails(distId, custCode) {
            callPage("CustomerLogDetails", { distId: distId, custCode: custCode }, function (html) {
                document.getElementById("divCustLogDetails").innerHTML = html;
            });
        }
        function handleClick(radio) {
            callPage("LinkedCustomerVerify", JSON.parse(radio.value));
        }
    </script>
</head>
<body>
    <form id="frmCustLinkAuto" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <asp:TextBox ID="txtDistributorName" runat="server" />
        <asp:AutoCompleteExtender ID="aceDistributor" runat="server" TargetControlID="txtDistributorName" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtDistributorName" WatermarkText="All" />
        <asp:HiddenField ID="hdfDistributorid" runat="server" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderAllocatedFrom" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderAllocatedTo" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="Export" OnClick="btnExportToExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblTable" runat="server" />
        <asp:Label ID="Label1" runat="server" />
        <div id="divCustLogDetails"></div>
        <asp:Button ID="btnVerify" runat="server" Text="Verify" OnClientClick="window.open('CustomerLinkAndLogMappingAuto.aspx'); return false;" />
    </form>
</body>
</html>
