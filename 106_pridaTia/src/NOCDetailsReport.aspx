<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.NOCDetailsReport" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>NOC Details Report</title>
</head>
<body>
    <form id="frmNOCDetailsReport" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        Region <asp:ListBox ID="lstRegion" runat="server" SelectionMode="Multiple" AutoPostBack="true" OnSelectedIndexChanged="ddlRegion_SelectedIndexChanged" />
        Business unit <asp:ListBox ID="lstBusiness" runat="server" SelectionMode="Multiple" AutoPostBack="true" OnSelectedIndexChanged="lstBusiness_SelectedIndexChanged" />
        Commercial owner <asp:ListBox ID="lstRCM" runat="server" SelectionMode="Multiple" />
        Distributor <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        Claim ageing <asp:DropDownList ID="ddlClaimAgeing" runat="server" />
        Claim status <asp:DropDownList ID="ddlClaimStatus" runat="server" />
        FYear <asp:DropDownList ID="ddlFyear" runat="server" />
        Period <asp:DropDownList ID="ddlPeriod" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
