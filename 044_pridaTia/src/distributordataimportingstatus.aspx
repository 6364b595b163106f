<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.DistributorDataImportingStatus" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Distributor Data Importing Status</title>
    <script type="text/javascript">
        function DistributorSelected(source, e) { document.getElementById('hdfDistributorid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="lblFrom" runat="server" Text="From :" />
        <asp:TextBox ID="txtFrom" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFrom" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblTo" runat="server" Text="To :" />
        <asp:TextBox ID="txtTo" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtTo" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblBranch" runat="server" Text="Branch :" />
        <asp:DropDownList ID="ddlBranch" runat="server" />
        <asp:Label ID="lblDistributorType" runat="server" Text="Distributor Type :" />
        <asp:DropDownList ID="ddlDistributorType" runat="server" />
        <asp:Label ID="lblDistributorGroup" runat="server" Text="Distributor Group :" />
        <asp:DropDownList ID="ddlDistributorGroup" runat="server" />
        <asp:Label ID="lblReportType" runat="server" Text="Report Type :" />
        <asp:DropDownList ID="ddlReportType" runat="server">
            <asp:ListItem Value="1" Text="Waiting for Import" />
            <asp:ListItem Value="4" Text="Imported" />
        </asp:DropDownList>
        <asp:Label ID="lblDistributorName" runat="server" Text="Distributor :" />
        <asp:TextBox ID="txtDistributorName" runat="server" />
        <asp:AutoCompleteExtender ID="aceDistributor" runat="server" TargetControlID="txtDistributorName" ServicePath="Customer_history.asmx" ServiceMethod="GetDistributorName" MinimumPrefixLength="1" OnClientItemSelected="DistributorSelected" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtDistributorName" WatermarkText="Type a distributor's name" />
        <asp:HiddenField ID="hdfDistributorid" runat="server" />
        <asp:Button ID="generateButton" runat="server" Text="Generate" OnClick="generateButton_Click" />
        <asp:Button ID="resetButton" runat="server" Text="Reset" OnClick="resetButton_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="exportButton_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:GridView ID="gvDistFileStatus" runat="server" AllowSorting="true" OnSorting="gvDistFileStatus_Sorting" OnRowDataBound="GridView1_RowDataBound" />
    </form>
</body>
</html>
