<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.DistributorDivisionVerification" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head><title>Distributor Division Verification</title></head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblDistributor" runat="server" /> <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblDivision" runat="server" /> <asp:DropDownList ID="ddlDivision" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Record" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Visible="false" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Visible="false" Enabled="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDistributors" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDistributors" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDistributors" />
        <asp:DataGrid ID="dgDistributors" runat="server" PagerStyle-Visible="false" />
    </form>
</body>
</html>
