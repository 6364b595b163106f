<%@ Page Language="C#" AutoEventWireup="true" Inherits="ReportingCutOffDateMaster" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Reporting Cut Off Date Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblName" runat="server" Text="Distributor" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" style="display:none" OnClick="btnSelectedRecord_Click" />
        <a href="#" onclick="window.open('AddReportingCutOffDate.aspx?DistributorId=', 'CutOff'); return false;">Add</a>
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" OnClick="Export_Click" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" OnClick="Text_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportingCutOffDate" OnCommand="dgLeftNav_Command" />
            <asp:DataGrid ID="dgReportingCutOffDate" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
                <Columns>
                    <asp:BoundColumn DataField="Distributor" HeaderText="Distributor" />
                    <asp:BoundColumn DataField="CutOffDate" HeaderText="Cut Off Date" />
                    <asp:BoundColumn DataField="InsertedDate" HeaderText="Inserted Date" />
                    <asp:HyperLinkColumn Text="Change" DataNavigateUrlField="DistributorId" DataNavigateUrlFormatString="javascript:void(window.open('AddReportingCutOffDate.aspx?DistributorId={0}', 'CutOff'))" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportingCutOffDate" OnCommand="dgCenterNav_Command" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportingCutOffDate" OnCommand="dgRightNav_Command" />
        </div>
    </form>
</body>
</html>
