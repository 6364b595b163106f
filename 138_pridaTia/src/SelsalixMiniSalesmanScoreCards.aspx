<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.SelsalixMiniSalesmanScoreCards" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Executive WOD Score Card</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlCity" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCity_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlSalesman" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSalesman_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlCustomerClass" runat="server" />
        <asp:DropDownList ID="ddlFyear" runat="server" />
        <asp:DropDownList ID="ddlPeriod" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" Visible="false" />
        <asp:Label ID="lblTotalWeightage" runat="server" />
        <asp:Label ID="lblTotalUniverse" runat="server" />
        <div id="scoreCard"><asp:Label ID="lblReport" runat="server" /></div>
    </form>
</body>
</html>
