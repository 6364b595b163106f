<%@ Page Language="C#" AutoEventWireup="true" Inherits="_DistributorProductContributionReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Product Contribution Report</title>
    <script type="text/javascript">
        function checkDist() {
            var all = document.getElementById('chkAllDistributor').checked;
            var boxes = document.getElementById('chkDistributor').getElementsByTagName('input');
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = all;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblRecentCriteria" runat="server" />
        Year <asp:DropDownList ID="ddlYear" runat="server" />
        Month <asp:DropDownList ID="ddlMonth" runat="server">
            <asp:ListItem Value="0">Select Month</asp:ListItem>
            <asp:ListItem Value="1">January</asp:ListItem>
            <asp:ListItem Value="2">February</asp:ListItem>
            <asp:ListItem Value="3">March</asp:ListItem>
            <asp:ListItem Value="4">April</asp:ListItem>
            <asp:ListItem Value="5">May</asp:ListItem>
            <asp:ListItem Value="6">June</asp:ListItem>
            <asp:ListItem Value="7">July</asp:ListItem>
            <asp:ListItem Value="8">August</asp:ListItem>
            <asp:ListItem Value="9">September</asp:ListItem>
            <asp:ListItem Value="10">October</asp:ListItem>
            <asp:ListItem Value="11">November</asp:ListItem>
            <asp:ListItem Value="12">December</asp:ListItem>
        </asp:DropDownList>
        <asp:Label ID="lblBranch" runat="server" />
        <asp:DropDownList ID="ddlBranch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBranch_SelectedIndexChanged" />
        <asp:Label ID="lblDistributor" runat="server" Visible="false" />
        <asp:CheckBox ID="chkAllDistributor" runat="server" Visible="false" />
        <asp:CheckBoxList ID="chkDistributor" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" ForeColor="Red" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportGrid" />
        <asp:DataGrid ID="dgReportGrid" runat="server" PagerStyle-Visible="false" OnItemDataBound="dgReportGrid_ItemDataBound" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportGrid" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportGrid" />
    </form>
</body>
</html>
