<%@ Page Language="C#" AutoEventWireup="true" Inherits="PromotionDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Promotion Details</title>
    <script type="text/javascript">
        function ItemSelected(sender, e) { document.getElementById('hdfItemid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" /> <asp:Label ID="lblDistributorValue" runat="server" />
        <asp:Label ID="lblICode" runat="server" /> <asp:Label ID="lblICodeValue" runat="server" />
        Promotion Id <asp:TextBox ID="txtPromotionID" runat="server" ReadOnly="true" />
        From Date <asp:TextBox ID="txtFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDt" Format="dd-MMM-yyyy" />
        To Date <asp:TextBox ID="txtToDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDt" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblDetailsItem" runat="server" />
        <asp:TextBox ID="txtItemCode" runat="server" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtItemCode" />
        <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtItemCode" ServicePath="Customer_history.asmx" ServiceMethod="GetItemname" UseContextKey="true" MinimumPrefixLength="1" OnClientItemSelected="ItemSelected" />
        <asp:HiddenField ID="hdfItemid" runat="server" />
        Ratio <asp:TextBox ID="txtRatio" runat="server" />
        <asp:CheckBox ID="chkReverseFromSales" runat="server" Text="Reverse From Sale" />
        <asp:CheckBox ID="chkAddToSale" runat="server" Text="Add To Sale" />
        <asp:CheckBox ID="chkReverseFromPur" runat="server" Text="Reverse From Purchase" />
        <asp:CheckBox ID="chkAddToPur" runat="server" Text="Add To Purchase" />
        <asp:CheckBox ID="chkReverseFromAdj" runat="server" Text="Reverse From Adjustment" />
        <asp:CheckBox ID="chkAddToAdj" runat="server" Text="Add To Adjustment" />
        <asp:TextBox ID="txtPromotionDetailsID" runat="server" style="display:none" />
        <asp:Button ID="btSaveDetails" runat="server" Text="Add" OnClick="btSaveDetails_Click" />
        <asp:Button ID="btnCancelDetails" runat="server" Text="Cancel" OnClick="btnCancelDetails_Click" />
        <asp:DataGrid ID="dgPromotionDetails" runat="server" AutoGenerateColumns="false" AllowPaging="true" OnItemCommand="dgPromotionDetails_ItemCommand" OnPageIndexChanged="dgPromotionDetails_PageIndexChanged">
            <Columns>
                <asp:ButtonColumn Text="Edit" CommandName="Update" />
                <asp:BoundColumn DataField="ID" HeaderText="ID" />
                <asp:BoundColumn DataField="PromotionId" Visible="false" />
                <asp:BoundColumn DataField="TargetID" HeaderText="Item ID" />
                <asp:BoundColumn DataField="ItemName" HeaderText="Item Name" />
                <asp:BoundColumn DataField="Ratio" HeaderText="Ratio" />
                <asp:BoundColumn DataField="ReverseFromSale" HeaderText="Reverse From Sale" />
                <asp:BoundColumn DataField="AddtoSales" HeaderText="Add To Sale" />
                <asp:BoundColumn DataField="ReverseFromPurchase" HeaderText="Reverse From Purchase" />
                <asp:BoundColumn DataField="AddtoPurchase" HeaderText="Add To Purchase" />
                <asp:BoundColumn DataField="ReverseFromAdjustment" HeaderText="Reverse From Adjustment" />
                <asp:BoundColumn DataField="AddtoAdjustment" HeaderText="Add To Adjustment" />
                <asp:ButtonColumn Text="Delete" CommandName="Delete" />
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnSave" runat="server" Text="Save" Enabled="false" OnClick="btnSave_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Close" OnClick="btnCancel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
