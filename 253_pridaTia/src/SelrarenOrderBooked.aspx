<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.SelrarenOrderBooked" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Selraren Order Booked</title>
    <script type="text/javascript">
        function CustomerSelected(source, eventArgs) { document.getElementById('<%= hdfCustomerid.ClientID %>').value = eventArgs.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <asp:Label ID="lblExecutive" runat="server" /> <asp:DropDownList ID="ddlExecutive" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlExecutive_SelectedIndexChanged" />
        <asp:Label ID="lblRoute" runat="server" /> <asp:DropDownList ID="ddlRoute" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlRoute_SelectedIndexChanged" />
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor:" /> <asp:DropDownList ID="ddlDistributor" runat="server" />
        Collection Type: <asp:DropDownList ID="ddlCollectionType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCollectionType_SelectedIndexChanged" />
        <asp:DropDownList ID="cmbOption" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbOption_SelectedIndexChanged">
            <asp:ListItem>Current Month</asp:ListItem>
            <asp:ListItem>Year To Date</asp:ListItem>
            <asp:ListItem>Previous Month</asp:ListItem>
            <asp:ListItem>Previous Year</asp:ListItem>
            <asp:ListItem>Last N Days</asp:ListItem>
            <asp:ListItem>Current Week</asp:ListItem>
            <asp:ListItem>Previous Week</asp:ListItem>
            <asp:ListItem>Last N Day</asp:ListItem>
            <asp:ListItem>Yesterday</asp:ListItem>
            <asp:ListItem>Between the Dates</asp:ListItem>
            <asp:ListItem>Till Date</asp:ListItem>
        </asp:DropDownList>
        <asp:Label ID="lblNDays" runat="server" Visible="false" /> <asp:TextBox ID="txtNDays" runat="server" Visible="false" OnTextChanged="txtNDays_TextChanged" />
        <asp:Label ID="lblDateMessage" runat="server" />
        <asp:Label ID="lblFromDate" runat="server" Text=" From Date :" /> <asp:TextBox ID="txtFrmDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFrmDate" Format="dd-MMM-yyyy" />
        To Date : <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        City: <asp:DropDownList ID="ddlCity" runat="server" />
        <asp:CheckBox ID="chkIsCSV" runat="server" Text="CSV" />
        <asp:CheckBox ID="chkIsParentIndividual" runat="server" Text="Parent Individual" />
        <asp:Label ID="lblCustomer" runat="server" /> <asp:TextBox ID="txtCustomerCode" runat="server" />
        <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtCustomerCode" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" UseContextKey="true" MinimumPrefixLength="3" OnClientItemSelected="CustomerSelected" />
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <asp:Button ID="Button1" runat="server" Text="View" OnClick="btnView_Click" />
        <asp:Button ID="Export" runat="server" Text="Export" Enabled="false" OnClick="Export_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add to Favourite" Visible="false" OnClick="lnkBtnFavoutrite_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:DataGrid ID="dgOrderBooked" runat="server" />
    </form>
</body>
</html>
