<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.PriceListDetails" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Price List Details</title>
    <script type="text/javascript">
        function ItemSelected(sender, e) { document.getElementById('hdfItemid').value = e.get_value(); }
        function FilesChosen(input) {
            var names = [];
            for (var i = 0; i < input.files.length; i++) names.push(input.files[i].name);
            document.getElementById('hdnFiles').value = names.join(',');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        Description <asp:TextBox ID="txtDescription" runat="server" />
        Applicability <asp:DropDownList ID="ddlApplicability" runat="server">
            <asp:ListItem Value="1" Text="SALE" />
            <asp:ListItem Value="2" Text="PURCHASE" />
            <asp:ListItem Value="3" Text="BOTH" />
        </asp:DropDownList>
        <asp:Label ID="lblDetailsItem" runat="server" />
        <asp:TextBox ID="txtItemCode" runat="server" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtItemCode" />
        <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtItemCode" ServicePath="Customer_history.asmx" ServiceMethod="GetItemname" MinimumPrefixLength="1" OnClientItemSelected="ItemSelected" />
        <asp:HiddenField ID="hdfItemid" runat="server" />
        Rate Per Unit <asp:TextBox ID="txtRatePerUnit" runat="server" />
        <asp:Panel ID="PanelRate" runat="server" Visible="false" />
        <asp:TextBox ID="txtPriceListDetailsID" runat="server" Visible="false" />
        <asp:Button ID="btSaveDetails" runat="server" Text="Add" OnClick="btSaveDetails_Click" />
        <asp:Button ID="btnCancelDetails" runat="server" Text="Cancel" OnClick="btnCancelDetails_Click" />
        <asp:DataGrid ID="dgPriceListDetails" runat="server" AutoGenerateColumns="false" AllowPaging="true" OnItemCommand="dgPriceListDetails_ItemCommand" OnPageIndexChanged="dgPriceListDetails_PageIndexChanged">
            <Columns>
                <asp:ButtonColumn Text="Edit" CommandName="Update" />
                <asp:BoundColumn DataField="ID" HeaderText="ID" />
                <asp:BoundColumn DataField="PriceListDescription" HeaderText="Description" />
                <asp:BoundColumn DataField="ItemID" HeaderText="Item ID" />
                <asp:BoundColumn DataField="ItemName" HeaderText="Item Name" />
                <asp:BoundColumn DataField="RatePerUnit" HeaderText="Rate Per Unit" />
                <asp:ButtonColumn Text="Delete" CommandName="Delete" />
            </Columns>
        </asp:DataGrid>
        Remarks <asp:TextBox ID="txtRemarks" runat="server" TextMode="MultiLine" />
        <asp:FileUpload ID="fileUpload" runat="server" onchange="FilesChosen(this)" />
        <asp:HiddenField ID="hdnFiles" runat="server" />
        <div id="FilesDiv" runat="server"></div>
        <asp:HiddenField ID="hdfExistedFiles" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" Enabled="false" OnClick="btnSave_Click" />
        <asp:Button ID="btnUpdateTransaction" runat="server" Text="Update Transaction" Visible="false" OnClick="btnUpdateTransaction_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Close" OnClick="btnCancel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
