<%@ Page Language="C#" MasterPageFile="~/Selsalix.Master" AutoEventWireup="true" Inherits="DashboardCustomerAnalysis" Title="Dashboard Customer Analysis" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server">
    <script type="text/javascript">
        var $ = window.$ || function (d) { return { ready: function (f) { window.addEventListener('load', f); } }; };
        // A slice a row (its name and value), listed in the div named.
        function loadPieGraph(json, divId) {
            var data = JSON.parse(json), div = document.getElementById(divId);
            div.innerHTML = '';
            for (var i = 0; i < data.length; i++) {
                var line = document.createElement('div');
                line.textContent = data[i].name + ': ' + data[i].y;
                div.appendChild(line);
            }
        }
    </script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:HiddenField ID="dashboardCustomerAnalysisId" runat="server" />
    <asp:Button ID="btnEndCustomerAnalysis" runat="server" Text="Customer Segment Analysis" OnClick="btnEndCustomerAnalysis_Click" />
    <asp:Button ID="btnYTD" runat="server" Text="Top Customers" OnClick="btnYTD_Click" />
    <asp:Button ID="btnCurrentvsLastYearAnalysis" runat="server" Text="Current vs Last Year" OnClick="btnCurrentvsLastYearAnalysis_Click" />
    <asp:Button ID="btnProductLineAnalysis" runat="server" Text="Product Line Analysis" OnClick="btnProductLineAnalysis_Click" />
    <div id="divCustomerAnalysis" runat="server" style="display: none">
        <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        <span id="idBrand" runat="server"><asp:ListBox ID="lstBrand" runat="server" SelectionMode="Multiple" /></span>
        <span id="idTopCount" runat="server" style="display: none"><asp:TextBox ID="txtTopCount" runat="server" /></span>
        <span id="idYear" runat="server"><asp:DropDownList ID="ddlYear" runat="server" /></span>
        <asp:DropDownList ID="ddlUnit" runat="server" />
        <asp:ListBox ID="LisItemGroup" runat="server" SelectionMode="Multiple" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
    </div>
    <asp:Label ID="lblShowSelectedItem" runat="server" Visible="false" Text="Selected:" />
    <asp:Label ID="lblT_Outlet" runat="server" Text="Distributors:" /><asp:Label ID="lblOutlet" runat="server" />
    <asp:Label ID="lblT_Platform" runat="server" Text="Brands:" /><asp:Label ID="lblPlatform" runat="server" />
    <asp:Label ID="lblT_ProductLine" runat="server" Text="Product Lines:" /><asp:Label ID="lblProductLine" runat="server" />
    <asp:Label ID="lblT_Year" runat="server" Text="Year:" /><asp:Label ID="lblYear" runat="server" />
    <asp:Label ID="lblUom" runat="server" />
    <div id="divExcel" runat="server" visible="false"><asp:Button ID="btExcel" runat="server" Text="Export To Excel" OnClick="btExcel_Click" /></div>
    <div id="divDisCount" runat="server" visible="false"><asp:Label ID="lblDistCount" runat="server" /></div>
    <asp:Label ID="lblMessage" runat="server" />
    <div id="divGraph" runat="server"></div>
    <div id="divTable" runat="server" style="display: none">
        <asp:GridView ID="dgDashboardCustomerAnalysis" runat="server" AllowPaging="true" PageSize="20" OnPageIndexChanging="dgDashboardCustomerAnalysis_PageIndexChanging" />
    </div>
</asp:Content>
