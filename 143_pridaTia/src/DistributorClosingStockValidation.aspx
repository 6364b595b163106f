<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.DistributorClosingStockValidation" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Closing Stock Validation</title>
</head>
<body>
    <form id="validationform" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="DistributorClosingStockValidationId" runat="server" />
        Distributor <asp:ListBox ID="ddlDistributorPlaceholder" runat="server" SelectionMode="Multiple" />
        Show <asp:DropDownList ID="ddlHavingClause" runat="server">
            <asp:ListItem Value="MISMATCH">Closing stock differing from the transactions</asp:ListItem>
            <asp:ListItem Value="NEGATIVE">Negative closing stock</asp:ListItem>
            <asp:ListItem Value="ALL">All</asp:ListItem>
        </asp:DropDownList>
        <asp:DropDownList ID="ddlCriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCriteria_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlValue" runat="server" />
        <asp:HiddenField ID="hdfValueid" runat="server" />
        <asp:Button ID="btnAddValue" runat="server" Text="Add" OnClick="btnAddValue_Click" />
        <asp:ListBox ID="lstCriteria" runat="server" SelectionMode="Multiple" />
        <asp:Button ID="btnRemoveValue" runat="server" Text="Remove" Enabled="false" OnClick="btnRemoveValue_Click" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:ImageButton ID="btnExport" runat="server" AlternateText="Excel" OnClick="btnExport_Click" />
        <asp:Button ID="btnExportText" runat="server" Text="Text" OnClick="btnExportText_Click" />
        <asp:Button ID="btnExportCsv" runat="server" Text="CSV" OnClick="btnExportCsv_Click" />
        <asp:Button ID="btnAddToFav" runat="server" Text="Add to Favourites" Enabled="false" OnClick="btnAddToFav_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:DataGrid ID="gvResults" runat="server" OnPageIndexChanged="gvResults_PageIndexChanged" />
    </form>
</body>
</html>
