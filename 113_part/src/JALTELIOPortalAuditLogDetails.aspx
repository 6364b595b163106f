<%@ Page Language="C#" AutoEventWireup="true" Inherits="JALTELIOPortalAuditLogDetails" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>JALTELIO Portal Audit Log Details</title>
    <script type="text/javascript">
        // The user picked in the search box: its id goes to the hidden field that the search reads.
        function userSelected(sender, e) { document.getElementById('hdfUserid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblUser" runat="server" Text="User" />
        <asp:TextBox ID="txt_User" runat="server" />
        <asp:AutoCompleteExtender ID="CustAutoCompleteExtender1" runat="server" TargetControlID="txt_User" ServicePath="Customer_history.asmx" ServiceMethod="GetUserName" UseContextKey="true" MinimumPrefixLength="1" OnClientItemSelected="userSelected" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txt_User" WatermarkText="Enter User Name" />
        <asp:HiddenField ID="hdfUserid" runat="server" />
        <asp:Label ID="lblOption" runat="server" Text="Action" />
        <asp:DropDownList ID="ddlOption" runat="server">
            <asp:ListItem Text="All" />
            <asp:ListItem Text="Login" />
            <asp:ListItem Text="Logout" />
            <asp:ListItem Text="Dealer-Info" />
            <asp:ListItem Text="Heat-Map" />
            <asp:ListItem Text="Dealer Heat-Map" />
            <asp:ListItem Text="DSRVsDealer" />
            <asp:ListItem Text="Retailing" />
            <asp:ListItem Text="Stock And Sales(SNS)" />
            <asp:ListItem Text="Purchase And Sales" />
            <asp:ListItem Text="Purchases" />
            <asp:ListItem Text="Upload-Status" />
            <asp:ListItem Text="Usage Log" />
            <asp:ListItem Text="Change-Password" />
        </asp:DropDownList>
        <asp:Label ID="lblFrom" runat="server" Text="From" />
        <asp:TextBox ID="txtFromMonth" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromMonth" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblto" runat="server" Text="To" />
        <asp:TextBox ID="txtToMonth" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToMonth" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblOption0" runat="server" Text="Franchise" />
        <asp:DropDownList ID="ddlFranchise" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" OnClick="btnExportToExcel_Click" />
        <asp:Label ID="lblDisplay" runat="server" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgAudigLogdetails" OnCommand="DataGridNavigator1_Command1" />
            <asp:DataGrid ID="dgAudigLogdetails" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgAudigLogdetails" OnCommand="DataGridNavigator2_Command1" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgAudigLogdetails" OnCommand="DataGridNavigator3_Command2" />
        </div>
    </form>
</body>
</html>
