<%@ Page Language="C#" AutoEventWireup="true" Inherits="ItemLinkAndLogMappingAuto" %>
<!DOCTYPE html>
<html>
<head>
    <title>Item Link and Log Mapping</title>
    <script type="text/javascript">
        // Each row's boxes keep its choice in the session's list (the page's web methods); Export and Update act on the ticked rows.
        function callPage(method, args, done) {
            var xhr = new XMLHttpRequest();
            xhr.open("POST", "ItemLinkAndLogMappingAuto.aspx/" + method, true);
            xhr.setRequestHeader("Content-Type", "application/json; charset=utf-8");
            xhr.onload = function () { if (done) done(JSON.parse(xhr.responseText).d); };
            xhr.send(JSON.stringify(args));
        }
        function handleClick(box) { callPage("ItemApproveDetails", { srno: box.value, chkstate: box.checked ? "1" : "0" }); }
        function handleChkClick(box) { callPage("ItemQtyDetails", { srno: box.value, chkstate: box.checked ? "1" : "0" }); }
        function handleVolumeChkClick(box) { callPage("ItemVolumeDetails", { srno: box.value, chkstate: box.checked ? "1" : "0" }); }
        function handleDealerEndConversionChange(srno) {
            callPage("LinkDealerEndConversion", { srno: "" + srno, chkstate: document.getElementById("txtDealerEndConversion" + srno).value });
        }
        function handleInsertDateChange(srno) {
            var box = document.getElementById("txtInsertDate" + srno);
            callPage("LinkInsertedDate", { srno: "" + srno, chkstate: box.value }, function (d) { box.value = d; });
        }
        function exportItems() { callPage("CreateItemCsv", { ItemLink: "" }, function (file) { if (file) window.open(file); }); }
        function updateItems() { callPage("UpdateItemCsv", { ItemLink: "" }, function (msg) { document.getElementById("divMessage").innerHTML = msg; }); }
    </script>
</head>
<body>
    <form id="frmItemLinkAndLog" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblTable" runat="server" />
        <input type="button" value="Export" onclick="exportItems();" />
        <input type="button" value="Update" onclick="updateItems();" />
        <div id="divMessage"></div>
    </form>
</body>
</html>
