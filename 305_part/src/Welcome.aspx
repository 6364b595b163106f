<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welcome" %>
<!DOCTYPE html>
<html>
<head>
    <title>Welcome</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblUserName" runat="server" />
        <a href="Menu.aspx">Menu</a>
        <asp:Label ID="lblLinkedParties" runat="server" />
        <asp:Repeater ID="rptRSS" runat="server">
            <ItemTemplate><%# Eval("DistStatus") %></ItemTemplate>
        </asp:Repeater>
        <asp:TextBox ID="TextBox1" runat="server" />
        <asp:TextBox ID="TextBox2" runat="server" />
        <asp:TextBox ID="TextBox3" runat="server" />
        <asp:Label ID="lblTitle" runat="server" />
        <asp:DropDownList ID="cmbOption" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbOption_SelectedIndexChanged">
            <asp:ListItem>--Select--</asp:ListItem>
            <asp:ListItem>Current Month To Date</asp:ListItem>
            <asp:ListItem>Current Financial Year To Date</asp:ListItem>
            <asp:ListItem>Previous Month</asp:ListItem>
            <asp:ListItem>Previous Financial Year</asp:ListItem>
            <asp:ListItem>Last N Days</asp:ListItem>
            <asp:ListItem>Current Week</asp:ListItem>
            <asp:ListItem>Last Week</asp:ListItem>
            <asp:ListItem>Date Wise</asp:ListItem>
            <asp:ListItem>From Date - To Date</asp:ListItem>
        </asp:DropDownList>
        <asp:TextBox ID="txtNDays" runat="server" AutoPostBack="true" OnTextChanged="txtNDays_TextChanged" />
        <asp:Panel ID="Panel1" runat="server">
            <asp:Label ID="lblFromDate" runat="server" Text="From Date" />
            <asp:TextBox ID="lblFromDt" runat="server" />
            <asp:HyperLink ID="linkFromDate" runat="server" Text="..." />
            <asp:Label ID="lblToDate" runat="server" Text="To Date" />
            <asp:TextBox ID="lblToDt" runat="server" />
            <asp:HyperLink ID="linkToDate" runat="server" Text="..." />
            <asp:Label ID="lblDateMessage" runat="server" />
        </asp:Panel>
        <asp:Button ID="btnGenFavourite" runat="server" Text="Generate" OnClick="btnGenFavourite_Click" />
        <asp:DropDownList ID="cmbFormat" runat="server">
            <asp:ListItem>HTML</asp:ListItem>
            <asp:ListItem>Excel</asp:ListItem>
            <asp:ListItem>CSV</asp:ListItem>
            <asp:ListItem>Text</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" OnClick="btnExportToExcel_Click" />
        <asp:Label ID="Label1" runat="server" />
        <asp:Image ID="imgDashBoard" runat="server" Visible="false" />
        <asp:DataGrid ID="dgReportGrid" runat="server" />
        <div id="thumbNail" runat="server"></div>
        <script type="text/javascript">function CallChartFunction(id) { window.open('ShowChart.aspx?Id=' + id); }</script>
    </form>
</body>
</html>
