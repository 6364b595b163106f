<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.Asset360Information" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset 360 Information</title>
    <script type="text/javascript">
        // The row chosen in the grid (its key kept in Session["frurl"]) opens in Asset 360 below.
        function seturl() {
            document.getElementById('ifrAsset360').src = 'Asset360.aspx?Id=' + encodeURIComponent('<%= HttpUtility.JavaScriptStringEncode(Convert.ToString(Session["frurl"])) %>');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="hidtab" runat="server" />
        <asp:MultiView ID="mvSales" runat="server" ActiveViewIndex="0">
            <asp:View ID="View1" runat="server">
                <asp:Button ID="btnWallBay" runat="server" Text="All Assets" OnClick="btnGetAssetInformation_Click" />
                Asset No <asp:TextBox ID="txtAssetNo" runat="server" />
                Allocated From <asp:TextBox ID="txtAllocatedFromDate" runat="server" />
                <asp:CalendarExtender ID="CalendarExtenderAllocatedFrom" runat="server" TargetControlID="txtAllocatedFromDate" Format="dd-MMM-yyyy" />
                To <asp:TextBox ID="txtAllocatedToDate" runat="server" />
                <asp:CalendarExtender ID="CalendarExtenderAllocatedTo" runat="server" TargetControlID="txtAllocatedToDate" Format="dd-MMM-yyyy" />
                Purchased From <asp:TextBox ID="txtPurchaseFrDt" runat="server" />
                <asp:CalendarExtender ID="CalendarExtenderPurchaseFrom" runat="server" TargetControlID="txtPurchaseFrDt" Format="dd-MMM-yyyy" />
                To <asp:TextBox ID="txtPurchaseToDt" runat="server" />
                <asp:CalendarExtender ID="CalendarExtenderPurchaseTo" runat="server" TargetControlID="txtPurchaseToDt" Format="dd-MMM-yyyy" />
                Vendor <asp:TextBox ID="txtVendor" runat="server" />
                <asp:AutoCompleteExtender ID="aceVendorName" runat="server" TargetControlID="txtVendor" />
                <asp:HiddenField ID="hdfVendorId" runat="server" />
                Allocated To <asp:TextBox ID="txtAllocatedTo" runat="server" />
                <asp:AutoCompleteExtender ID="aceAllocatedTo" runat="server" TargetControlID="txtAllocatedTo" />
                <asp:HiddenField ID="hdfAllocatedTo" runat="server" />
                State <asp:TextBox ID="txtState" runat="server" />
                <asp:AutoCompleteExtender ID="aceState" runat="server" TargetControlID="txtState" />
                <asp:HiddenField ID="hdfState" runat="server" />
                City <asp:TextBox ID="txtCity" runat="server" />
                <asp:AutoCompleteExtender ID="aceCity" runat="server" TargetControlID="txtCity" />
                <asp:HiddenField ID="hdfCity" runat="server" />
                Contract Expiry <asp:TextBox ID="txtContractExpiry" runat="server" />
                <asp:DropDownList ID="ddlWallbayDesc" runat="server" />
                <asp:DropDownList ID="ddlCategoryOfOutlet" runat="server" />
                <asp:DropDownList ID="ddlStatus" runat="server" />
                <asp:Button ID="btnGetAsset" runat="server" Text="Get Asset Details" OnClick="btnGetAssetDetails_Click" />
                <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
                <asp:GridView ID="gvAssetInfo" runat="server" AllowPaging="true" PageSize="20" OnRowCreated="gvAssetInfo_RowCreated" OnRowDataBound="gvAssetInfo_RowDataBound"
                    OnSelectedIndexChanged="gvAssetInfo_SelectedIndexChanged" OnPageIndexChanging="gvAssetInfo_PageIndexChanging" />
            </asp:View>
            <asp:View ID="View2" runat="server">
                <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
                <iframe id="ifrAsset360" width="100%" height="800"></iframe>
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
