<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.GroupFirmMaster" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Group Firm Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblName" runat="server" Text="Name" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" OnClick="btnSelectedRecord_Click" />
        <a href="#" onclick="window.open('AddGroupFirmMaster.aspx?Id=', 'GroupFirm'); return false;">Add</a>
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" OnClick="Export_Click" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" OnClick="Text_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgGroupFirmMaster" OnCommand="dgLeftNav_Command" />
            <asp:DataGrid ID="dgGroupFirmMaster" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
                <Columns>
                    <asp:HyperLinkColumn HeaderText="Name" DataTextField="NAME" DataNavigateUrlField="ID" DataNavigateUrlFormatString="javascript:void(window.open('AddGroupFirmMaster.aspx?Id={0}', 'GroupFirm'))" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgGroupFirmMaster" OnCommand="dgCenterNav_Command" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgGroupFirmMaster" OnCommand="dgRightNav_Command" />
        </div>
    </form>
</body>
</html>
