<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorWiseTargetVsAchievementReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Distributor Wise Target Vs Achievement</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="lblMsg" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="Classification" />
        <asp:DropDownList ID="ddlClassification" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClassification_SelectedIndexChanged" />
        <asp:Label ID="lblLicenceType" runat="server" Text="Distribution Level" />
        <asp:DropDownList ID="ddlDistributionLevel" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributionLevel_SelectedIndexChanged">
            <asp:ListItem Value="0">Select Level</asp:ListItem>
            <asp:ListItem Value="1">Distributor</asp:ListItem>
            <asp:ListItem Value="2">Salesman</asp:ListItem>
            <asp:ListItem Value="3">Party</asp:ListItem>
        </asp:DropDownList>
        <asp:Label ID="lblITargetOf" runat="server" Text="Target Of" />
        <asp:DropDownList ID="ddlTargetOf" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTargetOf_SelectedIndexChanged" />
        <asp:Label ID="lblFromDate" runat="server" Text="From Date" />
        <asp:TextBox ID="txtFromDt" runat="server" AutoPostBack="true" OnTextChanged="txtFromDt_TextChanged" />
        <asp:CalendarExtender ID="CE1" runat="server" TargetControlID="txtFromDt" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date" />
        <asp:TextBox ID="txtToDt" runat="server" AutoPostBack="true" OnTextChanged="txtToDt_TextChanged" />
        <asp:CalendarExtender ID="CE2" runat="server" TargetControlID="txtToDt" Format="dd-MMM-yyyy" />
        <asp:Label ID="Label3" runat="server" Text="Target Type" />
        <asp:DropDownList ID="ddlTargetType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTargetType_SelectedIndexChanged" />
        <asp:Label ID="Label2" runat="server" Text="UOM" />
        <asp:DropDownList ID="ddlUOM" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUOM_SelectedIndexChanged" />
        <asp:Label ID="lblSearchFor" runat="server" Text="Target" />
        <asp:ListBox ID="chkTargetName" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblDetailAs" runat="server" Text="Details As" />
        <asp:RadioButtonList ID="rdoRowCol" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="0" Selected="True">Column</asp:ListItem>
            <asp:ListItem Value="1">Row</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Label ID="lblUsers" runat="server" Text="Executive" />
        <asp:DropDownList ID="ddlExecutive" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" Visible="false" />
        <asp:Label ID="lblError" runat="server" />
        <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" OnClick="Export_Click" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" OnClick="Text_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Record" Visible="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:Label ID="Label4" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReportGrid" runat="server" AllowPaging="true" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgRightNav_Command" />
        <asp:ListView ID="lvOffices" runat="server" Visible="false" OnItemDataBound="lvOffices_ItemDataBound">
            <LayoutTemplate>
                <table>
                    <tr><th></th><th id="tdBranch" runat="server">Branch</th><th>Target</th><th>Achieved</th><th>Variance</th><th>LYMTD</th><th>Growth %</th></tr>
                    <tr id="itemPlaceholder" runat="server"></tr>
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
    </form>
</body>
</html>
