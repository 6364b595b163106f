<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.UOMKeyMaster" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>UOM Key Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <table id="tblUomKey" runat="server">
            <tr>
                <td>UOM Key <asp:TextBox ID="txtUOMName" runat="server" />
                    <asp:Button ID="btSearch" runat="server" Text="Search" />
                    <asp:Button ID="btReset" runat="server" Text="Reset" />
                    <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" style="display:none" />
                    <a href="#" onclick="window.open('UOMKeyDetails.aspx', 'UOMKey'); return false;">Add</a>
                    <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
                    <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" /></td>
            </tr>
            <tr>
                <td><nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgUOM" />
                    <asp:DataGrid ID="dgUOM" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
                        <Columns>
                            <asp:HyperLinkColumn DataTextField="UOMKey" HeaderText="UOM Key" DataNavigateUrlField="ID" DataNavigateUrlFormatString="javascript:void(window.open('UOMKeyDetails.aspx?id={0}', 'UOMKey'))" />
                            <asp:BoundColumn DataField="UOMFormula" HeaderText="Formula" />
                        </Columns>
                    </asp:DataGrid>
                    <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgUOM" />
                    <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgUOM" /></td>
            </tr>
        </table>
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
