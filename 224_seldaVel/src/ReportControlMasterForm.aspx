<%@ Page Language="C#" AutoEventWireup="true" Inherits="seldaVel.ReportControlMasterForm" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Report Control Master</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        Control Name <asp:TextBox ID="txtName" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" OnClick="btnSelectedRecord_Click" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgRptControl" OnCommand="dgLeftNav_Command" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgRptControl" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgRptControl" OnCommand="dgRightNav_Command" />
        <asp:DataGrid ID="dgRptControl" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:BoundColumn DataField="ControlName" HeaderText="Control Name" />
                <asp:BoundColumn DataField="ControlId" HeaderText="Control Id" />
                <asp:BoundColumn DataField="IsApplicable" HeaderText="Applicable" />
            </Columns>
        </asp:DataGrid>
    </form>
</body>
</html>
