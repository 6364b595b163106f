<%@ Page Language="C#" AutoEventWireup="false" Inherits="NewLink" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Retailer Link</title>
    <script type="text/javascript">
        function CustomerSelected(source, eventArgs) { document.getElementById('<%= hdfCustomerid.ClientID %>').value = eventArgs.get_value(); }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="errLbl" runat="server" />
        <asp:Label ID="lblCustCode" runat="server" /> <asp:Label ID="txtCode" runat="server" />
        <asp:Label ID="lblCustName" runat="server" /> <asp:Label ID="txtName" runat="server" />
        <asp:Label ID="lblLicenceType" runat="server" /> <asp:Label ID="txtLicenceType" runat="server" />
        <asp:Label ID="lblLicenceNo" runat="server" /> <asp:Label ID="txtLicenceNo" runat="server" />
        <asp:Label ID="lblArea" runat="server" /> <asp:Label ID="txtArea" runat="server" />
        <asp:Label ID="lblPin" runat="server" Text="Pin Code :" /> <asp:Label ID="txtPinCode" runat="server" />
        <asp:Label ID="lblAddress" runat="server" Text="Address :" /> <asp:Label ID="txtAddress" runat="server" />
        <asp:Label ID="lblFromDate" runat="server" Text="From Date :" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="yyyy-MM-dd" />
        <asp:TextBox ID="txtInsertDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender3" runat="server" TargetControlID="txtInsertDate" Format="yyyy-MM-dd" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date :" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="yyyy-MM-dd" />
        <asp:Label ID="lblAutoCustomer" runat="server" />
        <asp:TextBox ID="txtCustomerCode" runat="server" />
        <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtCustomerCode" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" UseContextKey="true" MinimumPrefixLength="3" OnClientItemSelected="CustomerSelected" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender2" runat="server" TargetControlID="txtCustomerCode" WatermarkText="Type a name" />
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <asp:Label ID="lblRemark" runat="server" Text="Remark :" />
        <asp:TextBox ID="txtRemark" runat="server" TextMode="MultiLine" />
        <asp:Label ID="lblSoundexCustomer" runat="server" />
        <asp:RadioButtonList ID="CheckBoxList1" runat="server" />
        <asp:Button ID="btUpdate" runat="server" Text="Update" />
        <asp:Button ID="btDelete" runat="server" Text="Delete" />
        <asp:Button ID="btCancel" runat="server" Text="Cancel" />
    </form>
</body>
</html>
