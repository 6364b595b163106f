<%@ Page Language="C#" AutoEventWireup="true" Inherits="JNJABCDealers" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>ABC for Dealers</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="ddlDivision" runat="server" />
        <asp:RadioButton ID="rbStock" runat="server" GroupName="Option" Text="Stock" />
        <asp:RadioButton ID="rbSales" runat="server" GroupName="Option" Text="Sales" Checked="true" />
        Period
        <asp:DropDownList ID="cmbOption" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbOption_SelectedIndexChanged">
            <asp:ListItem>Current Month</asp:ListItem>
            <asp:ListItem>Year Till Date</asp:ListItem>
            <asp:ListItem>Last Month</asp:ListItem>
            <asp:ListItem>Last Year</asp:ListItem>
            <asp:ListItem>Current Week</asp:ListItem>
            <asp:ListItem>Last Week</asp:ListItem>
            <asp:ListItem>Date Range</asp:ListItem>
            <asp:ListItem>Year Start To Date</asp:ListItem>
        </asp:DropDownList>
        From
        <asp:TextBox ID="lblFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender3" runat="server" TargetControlID="lblFromDt" Format="dd-MMM-yyyy" />
        To
        <asp:TextBox ID="lblToDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender4" runat="server" TargetControlID="lblToDt" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" OnClick="btnExportExcel_Click" />
        <asp:Label ID="Label2" runat="server" />
    </form>
</body>
</html>
