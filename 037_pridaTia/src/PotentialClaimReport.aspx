<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.PotentialClaimReport" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Potential Claim Report</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblState" runat="server" />
        <asp:DropDownList ID="ddlState" runat="server" />
        Month <asp:DropDownList ID="ddlMonth" runat="server" />
        Year <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:Button ID="btnGetSPR" runat="server" Text="Get SPR" OnClick="btnGetSPR_Click" />
        <asp:DropDownList ID="ddlSPR" runat="server" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="ddlSPR_SelectedIndexChanged" />
        <asp:CheckBox ID="chkAllScheme" runat="server" Text="All" Visible="false" AutoPostBack="true" OnCheckedChanged="chkAllScheme_CheckedChanged" />
        <asp:CheckBoxList ID="chkScheme" runat="server" Visible="false" />
        <asp:CheckBox ID="chkSummary" runat="server" Text="Summary" />
        <asp:Button ID="btnPotential" runat="server" Text="Potential Claim" Visible="false" OnClick="btnPotential_Click" />
        <asp:Button ID="btnCSV" runat="server" Text="CSV" OnClick="btnCSV_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReportGrid" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
