<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashboardInstalledOutletSalesGrowth" %>
<!DOCTYPE html>
<html>
<head>
    <title>Installed Outlet Sales Growth</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:HiddenField ID="hidtab" runat="server" />
        <asp:HiddenField ID="hdnRegionId" runat="server" />
        <asp:Button ID="btnEffectiveCoverage" runat="server" Text="Effective Coverage" OnClick="btnEffectiveCoverage_Click" />
        <asp:Button ID="btnPremiumContribution" runat="server" Text="Premium Contribution" OnClick="btnPremiumContribution_Click" />
        <asp:Button ID="btnVolumeGrowth" runat="server" Text="Volume Growth" OnClick="btnVolumeGrowth_Click" />
        <div id="divControlFilter" runat="server" style="display:none">
            Month <asp:DropDownList ID="ddlMonth" runat="server" Visible="false" />
            Year <asp:DropDownList ID="ddlYear" runat="server" Visible="false" />
            Wall Bay <asp:DropDownList ID="ddlWallbayDesc" runat="server" />
            <div id="divMonthOrder" runat="server" style="display:none">
                Compared With
                <asp:DropDownList ID="ddlMonthOrder" runat="server" Visible="false">
                    <asp:ListItem Value="1" Text="Previous Month" />
                    <asp:ListItem Value="12" Text="Same Month Last Year" />
                </asp:DropDownList>
            </div>
            <asp:Button ID="btnGo" runat="server" Text="Go" Visible="false" OnClick="btnGo_Click" />
        </div>
        <span id="lblMessage" runat="server"></span>
        <asp:GridView ID="dgDashboardReport" runat="server" AllowPaging="true" PageSize="50" OnPageIndexChanging="dgDashboardReport_PageIndexChanging" />
        <asp:Button ID="btnExport" runat="server" Text="Export" Visible="false" OnClick="btnExport_Click" />
    </form>
</body>
</html>
