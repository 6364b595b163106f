<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.SalesmanDivision" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Salesman Division</title>
    <script type="text/javascript">
        function CustomerSelected(source, e) { document.getElementById('hdfCustomerid').value = e.get_value(); }
        function OpenLink(url) { window.open(url, 'AddCustDivSalesman', 'width=700,height=500,left=100,top=80,resizable=no,scrollbars=yes'); return false; }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblCustomer" runat="server" />
        <asp:TextBox ID="txt_customer" runat="server" />
        <asp:AutoCompleteExtender ID="CustAutoCompleteExtender1" runat="server" TargetControlID="txt_customer" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" UseContextKey="true" MinimumPrefixLength="3" OnClientItemSelected="CustomerSelected" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txt_customer" WatermarkText="Type a customer" />
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="cmbDivision" runat="server" />
        <asp:Label ID="lblSalesman" runat="server" />
        <asp:DropDownList ID="cmbSalesman" runat="server" />
        <asp:Label ID="lblOption" runat="server" Text="Option" />
        <asp:DropDownList ID="cmbOption" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <a id="lnkAddNew" href="#" onclick="return OpenLink('AddCustDivSalesman.aspx?CustomerId=&amp;DivisionId=&amp;SalesmanId=');">Add New</a>
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" style="display:none" />
        <div id="DIV1" runat="server">
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgCustomerDivSalesman" />
        <asp:DataGrid ID="dgCustomerDivSalesman" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Edit">
                    <ItemTemplate><a href="#" onclick="return OpenLink('AddCustDivSalesman.aspx?CustomerId=<%# Eval("CustomerId") %>&amp;DivisionId=<%# Eval("DivisionId") %>&amp;SalesmanId=<%# Eval("SalesmanId") %>');">Edit</a></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="CustomerName" />
                <asp:BoundColumn DataField="DivisionName" />
                <asp:BoundColumn DataField="SalesmanName" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgCustomerDivSalesman" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgCustomerDivSalesman" />
        </div>
    </form>
</body>
</html>
