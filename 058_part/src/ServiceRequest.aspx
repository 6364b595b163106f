<%@ Page Language="C#" AutoEventWireup="true" Inherits="ServiceRequest" %>
<!DOCTYPE html>
<html>
<head>
    <title>Service Request</title>
    <script type="text/javascript">
        function DistributorSelected(source, e) { document.getElementById('hdfDistributorid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:TextBox ID="txtDistributorName" runat="server" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtDistributorName" />
        <asp:AutoCompleteExtender ID="DistributorAutoCompleteExtender" runat="server" TargetControlID="txtDistributorName" ServicePath="Customer_history.asmx" ServiceMethod="GetDistributorName" MinimumPrefixLength="3" OnClientItemSelected="DistributorSelected" />
        <asp:HiddenField ID="hdfDistributorid" runat="server" />
        <asp:TextBox ID="txtRequest" runat="server" TextMode="MultiLine" />
        <asp:FileUpload ID="txtAttachmentPath" runat="server" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" ForeColor="Red" />
    </form>
</body>
</html>
