<%@ Page Language="C#" AutoEventWireup="true" Inherits="TopNOutletReport" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Top N Outlet Report</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblError" runat="server" />
        <asp:Label ID="lblRegion" runat="server" Text="Region" />
        <asp:DropDownList ID="ddlRegion" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlRegion_SelectedIndexChanged" />
        <asp:Label ID="lblState" runat="server" Text="State" />
        <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
        <asp:Label ID="lblTsm" runat="server" Text="TSM" />
        <asp:DropDownList ID="ddlTsm" runat="server" />
        <asp:Label ID="lblCategory" runat="server" Text="Category" />
        <asp:DropDownList ID="ddlCategory" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCategory_SelectedIndexChanged" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="ddlBrand" runat="server" />
        <asp:Label ID="lblSelection" runat="server" Text="Selection" />
        <asp:DropDownList ID="ddlSelection" runat="server">
            <asp:ListItem Value="VALUE" Text="Value" />
            <asp:ListItem Value="VOLUME" Text="Volume" />
        </asp:DropDownList>
        <asp:Label ID="lblTop" runat="server" Text="Top" />
        <asp:TextBox ID="txtTop" runat="server" OnTextChanged="txtTop_TextChanged" />
        <asp:Label ID="lblFromDt" runat="server" Text="From Date" />
        <asp:TextBox ID="txtFromDt" runat="server" />
        <asp:Label ID="lblToDt" runat="server" Text="To Date" />
        <asp:TextBox ID="txtToDt" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblReportHead" runat="server" />
        <asp:Label ID="lblCriteria" runat="server" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
