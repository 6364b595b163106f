<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.ClosingStockReport" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Closing Stock Report</title>
</head>
<body>
    <form id="frmClosingStock" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblBranch" runat="server" Text="Branch" />
        <asp:DropDownList ID="ddlBranch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBranch_SelectedValueChange" />
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor" />
        <asp:ListBox ID="ddlDistributor" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="Label1" runat="server" Text="Stock" />
        <asp:DropDownList ID="ddlTableName" runat="server">
            <asp:ListItem Value="ClosingStock">Own Closing Stock</asp:ListItem>
            <asp:ListItem Value="CompetitionClosingStock">Competition Closing Stock</asp:ListItem>
        </asp:DropDownList>
        <asp:CheckBox ID="chkIncludeItemCode" runat="server" Text="Include Item Code" />
        <asp:Label ID="lblFromdate" runat="server" Text="From Date" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderFrom" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderTo" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <img id="processing" runat="server" src="images/wait.gif" alt="" style="visibility:hidden" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" OnClick="btnExcel_Click" />
        <asp:Label ID="lblError" runat="server" />
        <table id="tblClosingStock" runat="server"><tr><td>
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgClosingStockReport" OnCommand="dgLeftNav_Command" />
            <asp:DataGrid ID="dgClosingStockReport" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" OnItemCreated="dgClosingStockReport_ItemCreated" />
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgClosingStockReport" OnCommand="dgCenterNav_Command" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgClosingStockReport" OnCommand="dgRightNav_Command" />
        </td></tr></table>
    </form>
</body>
</html>
