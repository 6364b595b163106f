<%@ Page Language="C#" AutoEventWireup="true" Inherits="SchemeClosureReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Scheme Closure Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="ddlDivision" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDivision_SelectedIndexChanged" />
        <asp:TextBox ID="txtFromDt" runat="server" AutoPostBack="true" OnTextChanged="txtFromDt_TextChanged" />
        <asp:TextBox ID="txtToDt" runat="server" AutoPostBack="true" OnTextChanged="txtToDt_TextChanged" />
        <asp:DropDownList ID="ddlActive" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlActive_SelectedIndexChanged">
            <asp:ListItem Value="0">All</asp:ListItem>
            <asp:ListItem Value="1">Active</asp:ListItem>
            <asp:ListItem Value="2">InActive</asp:ListItem>
        </asp:DropDownList>
        <asp:CheckBox ID="chkAllRegion" runat="server" Text="All" AutoPostBack="true" OnCheckedChanged="chkAlRegion_CheckedChanged" />
        <asp:CheckBoxList ID="chkRegion" runat="server" AutoPostBack="true" OnSelectedIndexChanged="chkRegion_SelectedIndexChanged" />
        <asp:CheckBox ID="chkAllState" runat="server" Text="All" AutoPostBack="true" OnCheckedChanged="chkAllState_CheckedChanged" />
        <asp:CheckBoxList ID="chkState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="chkState_SelectedIndexChanged" />
        <asp:CheckBox ID="chkAllScheme" runat="server" Text="All" AutoPostBack="true" OnCheckedChanged="chkAllScheme_CheckedChanged" />
        <asp:CheckBoxList ID="chkScheme" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:CheckBox ID="chkAllInvoice" runat="server" Text="Show All Invoice" />
        <asp:Label ID="lblError" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnExport" runat="server" Text="Export" Enabled="false" OnClick="btnExport_Click" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReportGrid" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" OnItemCreated="dgReportGrid_ItemCreated" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
