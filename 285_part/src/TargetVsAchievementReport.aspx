<%@ Page Language="C#" AutoEventWireup="true" Inherits="TargetVsAchievementReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Target Vs Achievement Report</title>
</head>
<body>
    <form id="form1" runat="server">
        From <asp:TextBox ID="txtFromDt" runat="server" />
        To <asp:TextBox ID="txtToDt" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        Distribution Level <asp:DropDownList ID="ddlDistributionLevel" runat="server">
            <asp:ListItem Value="0">Select DistributionLevel</asp:ListItem>
            <asp:ListItem Value="1">Distributor</asp:ListItem>
            <asp:ListItem Value="2">Salesman</asp:ListItem>
            <asp:ListItem Value="3">Party</asp:ListItem>
        </asp:DropDownList>
        Target Of <asp:DropDownList ID="ddlTargetOf" runat="server" />
        Classification <asp:DropDownList ID="ddlClassification" runat="server" />
        UOM <asp:DropDownList ID="ddlUOM" runat="server" />
        Target Type <asp:DropDownList ID="ddlTargetType" runat="server" />
        <asp:Label ID="lblUsers" runat="server" Text="Executive" />
        <asp:DropDownList ID="ddlExecutive" runat="server" />
        <asp:DropDownList ID="ddlExecutiveFilter" runat="server">
            <asp:ListItem Value="">All</asp:ListItem>
        </asp:DropDownList>
        <asp:CheckBox ID="chkCummulativeTarget" runat="server" Text="Cumulative Target" />
        <asp:Label ID="lblState" runat="server" />
        <asp:CheckBoxList ID="chkState" runat="server" />
        <asp:Label ID="lblDistributorStatus" runat="server" />
        <asp:DropDownList ID="ddlDistributorStatus" runat="server">
            <asp:ListItem Value="">All</asp:ListItem>
            <asp:ListItem Value="1">Active</asp:ListItem>
            <asp:ListItem Value="0">Inactive</asp:ListItem>
        </asp:DropDownList>
        <asp:RadioButtonList ID="rdoRowCol" runat="server">
            <asp:ListItem Value="0" Selected="True">Row</asp:ListItem>
            <asp:ListItem Value="1">Column</asp:ListItem>
        </asp:RadioButtonList>
        <asp:RadioButtonList ID="rdoSales" runat="server">
            <asp:ListItem Value="0" Selected="True">Sales</asp:ListItem>
            <asp:ListItem Value="1">Order Booked</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Button ID="btnFetchTarget" runat="server" Text="Fetch Target" OnClick="btnFetchTarget_Click" />
        <asp:CheckBoxList ID="chkTargetName" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnDirectExport" runat="server" Text="Direct Export" OnClick="btnDirectExport_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" OnClick="Export_Click" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" OnClick="Text_Click" />
        <asp:Label ID="lblMsg" runat="server" />
        <asp:Label ID="lblError" runat="server" />
        <asp:Label ID="Label4" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReportGrid" runat="server" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgRightNav_Command" />
        <asp:ListView ID="lvOffices" runat="server" Visible="false" OnItemDataBound="lvOffices_ItemDataBound">
            <LayoutTemplate>
                <table>
                    <tr><th>User</th><th id="tdBranch" runat="server">Branch</th><th>Target</th><th>Achieved</th><th>Variance</th><th>LYMTD</th><th>Growth %</th></tr>
                    <tr id="itemPlaceholder" runat="server" />
                </table>
            </LayoutTemplate>
            <ItemTemplate>
                <tr>
                    <td><asp:Literal ID="litIndent" runat="server" /><asp:LinkButton ID="lnkExpandCollapse" runat="server" Text="+" OnClick="expandCollapse_Click" /> <asp:Label ID="lblUser" runat="server" /></td>
                    <td id="tdBranchData" runat="server"><asp:Label ID="lblBRANCH" runat="server" Visible="false" /></td>
                    <td><asp:Label ID="lblTARGET" runat="server" Visible="false" /></td>
                    <td><asp:Label ID="lblACHIEVED" runat="server" Visible="false" /></td>
                    <td><asp:Label ID="lblVARIANCE" runat="server" Visible="false" /></td>
                    <td><asp:Label ID="lblLYMTD" runat="server" Visible="false" /></td>
                    <td><asp:Label ID="lblPerGrowth" runat="server" Visible="false" /></td>
                </tr>
            </ItemTemplate>
        </asp:ListView>
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
