<%@ Page Language="C#" AutoEventWireup="true" Inherits="SchemeReportDistributorInvoiceWise" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Scheme Report Distributor Invoice Wise</title>
    <script type="text/javascript">
        function checkAll(all, list) {
            var boxes = document.getElementById(list).getElementsByTagName("input");
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = document.getElementById(all).checked;
        }
        function checkCustomerClass() { checkAll("chkAllCustomerClass", "chkCustomerClass"); }
        function checkDistributorClassification() { checkAll("chkAllDistributorClass", "chkDistributorClass"); }
        function checkDistributor() { checkAll("chkAllDistributor", "chkDistributor"); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblView2Error" runat="server" />
        <asp:MultiView ID="mvScheme" runat="server" ActiveViewIndex="0" OnActiveViewChanged="mvScheme_ActiveViewChanged">
            <asp:View ID="View1" runat="server">
                Year: <asp:DropDownList ID="ddlYear" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlYear_SelectedIndexChanged" />
                Scheme: <asp:DropDownList ID="ddlScheme" runat="server" />
                <asp:LinkButton ID="areaLink" runat="server" OnClick="areaButton_Click" />
                <asp:TextBox ID="txtAreaName" runat="server" />
                <input type="hidden" id="txtAreaID" runat="server" />
                <asp:Label ID="lblCustomerClassification" runat="server" />
                <asp:DropDownList ID="ddlCustClass" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCustClass_SelectedIndexChanged" />
                <asp:CheckBox ID="chkAllCustomerClass" runat="server" Text="All Classification" />
                <asp:CheckBoxList ID="chkCustomerClass" runat="server" />
                <asp:Button ID="btnAddCustClassification" runat="server" Text="Add" OnClick="btnAddCustClassification_Click" />
                <asp:Button ID="btnRemoveCustClassification" runat="server" Text="Remove" OnClick="btnRemoveCustClassification_Click" />
                <asp:ListBox ID="lstCustomerClassification" runat="server" />
                <asp:Label ID="lblCustomer" runat="server" />
                <asp:TextBox ID="txtCustomerName" runat="server" />
                <asp:TextBoxWatermarkExtender ID="txtWaterExtdName" runat="server" TargetControlID="txtCustomerName" />
                <asp:AutoCompleteExtender ID="aceCustomerName" runat="server" TargetControlID="txtCustomerName" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" />
                <asp:HiddenField ID="hdfCustomerid" runat="server" />
                <asp:Label ID="lblDistributorClassification" runat="server" />
                <asp:DropDownList ID="ddlDistributorClassification" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributorClass_SelectedIndexChanged" />
                <asp:CheckBox ID="chkAllDistributorClass" runat="server" Text="All Classification" />
                <asp:CheckBoxList ID="chkDistributorClass" runat="server" />
                <asp:Button ID="btnAddDistributorClassification" runat="server" Text="Add" OnClick="btnAddDistributorClassification_Click" />
                <asp:Button ID="btnRemoveDistributorClassification" runat="server" Text="Remove" OnClick="btnRemoveDistributorClassification_Click" />
                <asp:ListBox ID="lstdistributorClassification" runat="server" />
                <asp:Label ID="lblDistributor" runat="server" />
                <asp:CheckBox ID="chkAllDistributor" runat="server" Text="All" />
                <asp:CheckBoxList ID="chkDistributor" runat="server" />
                Output In: <asp:DropDownList ID="ddlUOM" runat="server" />
                <asp:Label ID="lblErrorMsg" runat="server" />
                <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_click" />
                <asp:Button ID="btnGenerateReport" runat="server" Text="Summary" OnClick="btnGenerateReport_Click" />
                <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_click" />
            </asp:View>
            <asp:View ID="View2" runat="server" />
            <asp:View ID="View3" runat="server">
                <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_click" />
                <asp:Button ID="exportToExcel" runat="server" Text="Export To Excel" OnClick="exportToExcel_click" />
                <asp:Label ID="lblErrorMessage" runat="server" Visible="false" />
                <asp:Label ID="Label2" runat="server" />
                <asp:DataGrid ID="dgSchemeData" runat="server" Visible="false" OnItemCreated="dgSchemeData_ItemCreated" />
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
