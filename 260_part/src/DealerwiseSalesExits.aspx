<%@ Page Language="C#" AutoEventWireup="true" Inherits="DealerwiseSalesExits" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Dealerwise Data Status</title>
    <script type="text/javascript">
        function DistributorSelected(source, e) { document.getElementById('hdfDistributorid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <input type="radio" name="FranchiseReport" value="Day" checked="checked" /> Day
        <input type="radio" name="FranchiseReport" value="Month" /> Month
        Month <asp:DropDownList ID="ddlMonth" runat="server" />
        Year <asp:DropDownList ID="ddlYear" runat="server" />
        Franchise <asp:TextBox ID="txtFranchiseName" runat="server" />
        From <asp:TextBox ID="txtFromMonth" runat="server" />
        To <asp:TextBox ID="txtToMonth" runat="server" />
        Franchise <asp:TextBox ID="txtFranchiseNameMonth" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:TextBox ID="txt_Distributor" runat="server" />
        <asp:AutoCompleteExtender ID="aceDistributor" runat="server" TargetControlID="txt_Distributor" ServicePath="Customer_history.asmx" ServiceMethod="GetDistributorName" MinimumPrefixLength="3" OnClientItemSelected="DistributorSelected" />
        <asp:HiddenField ID="hdfDistributorid" runat="server" />
        <asp:CheckBox ID="ChkValidatedDealers" runat="server" Text="Validated Dealers" />
        <asp:CheckBox ID="chkNoBusiness" runat="server" Text="No Business" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExoprtToExcel" runat="server" Text="Export To Excel" OnClick="btnExoprtToExcel_Click" />
        <asp:Label ID="lblDisplay" runat="server" />
    </form>
</body>
</html>
