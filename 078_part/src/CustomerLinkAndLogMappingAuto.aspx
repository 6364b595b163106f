<%@ Page Language="C#" AutoEventWireup="true" Inherits="CustomerLinkAndLogMappingAuto" %>
<!DOCTYPE html>
<html>
<head>
    <title>Customer Link and Log Mapping</title>
    <script type="text/javascript">
        // A pair's tick box: CustomerApproveDetails keeps it approved (1) or not (0).
        function handleClick(box) {
            var xhr = new XMLHttpRequest();
            xhr.open("POST", "CustomerLinkAndLogMappingAuto.aspx/CustomerApproveDetails", true);
            xhr.setRequestHeader("Content-Type", "application/json; charset=utf-8");
            xhr.send(JSON.stringify({ srno: box.value, chkstate: box.checked ? "1" : "0" }));
        }
    </script>
</head>
<body>
    <form id="frmCustLinkAndLog" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblTable" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
