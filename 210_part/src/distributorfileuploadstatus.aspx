<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorFileUploadStatus" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="HeadDFS" runat="server">
    <title>Distributor File Upload Status</title>
    <script type="text/javascript">
        function DistributorSelected(source, e) { document.getElementById('hdfDistributorid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="lblDate" runat="server" Text="Date :" />
        <asp:TextBox ID="txtDate" runat="server" />
        <asp:CalendarExtender ID="calExtender" runat="server" TargetControlID="txtDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblNDays" runat="server" Text="Last N Days :" />
        <asp:TextBox ID="txtNDays" runat="server" Text="7" />
        <asp:RequiredFieldValidator ID="rfvNDays" runat="server" ControlToValidate="txtNDays" ErrorMessage="Enter the number of days" />
        <asp:RangeValidator ID="rvNDays" runat="server" ControlToValidate="txtNDays" Type="Integer" MinimumValue="1" MaximumValue="31" ErrorMessage="The number of days must be from 1 to 31" />
        <asp:Label ID="lblState" runat="server" />
        <asp:ListBox ID="chkState" runat="server" SelectionMode="Multiple" AutoPostBack="true" OnSelectedIndexChanged="chkState_SelectedIndexChanged" />
        <asp:Label ID="lblBranch" runat="server" Text="Branch :" />
        <asp:DropDownList ID="ddlBranch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBranch_SelectedIndexChanged" />
        <asp:Label ID="lblDistributorType" runat="server" Text="Distributor Type :" />
        <asp:DropDownList ID="ddlDistributorType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributorType_SelectedIndexChanged" />
        <asp:Label ID="lblDistributorGroup" runat="server" Text="Distributor Group :" />
        <asp:DropDownList ID="ddlDistributorGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributorGroup_SelectedIndexChanged" />
        <asp:Label ID="lblDistributorName" runat="server" Text="Distributor :" />
        <asp:TextBox ID="txtDistributorName" runat="server" />
        <asp:AutoCompleteExtender ID="aceDistributor" runat="server" TargetControlID="txtDistributorName" ServicePath="Customer_history.asmx" ServiceMethod="GetDistributorName" MinimumPrefixLength="1" OnClientItemSelected="DistributorSelected" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtDistributorName" WatermarkText="Type a distributor's name" />
        <asp:HiddenField ID="hdfDistributorid" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" CausesValidation="false" OnClick="btReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add To Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:GridView ID="gvDistFileStatus" runat="server" OnRowDataBound="gvDistFileStatus_RowDataBound" />
    </form>
</body>
</html>
