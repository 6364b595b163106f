<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorDatabaseCompareReport" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Distributor Database Compare Report</title>
    <script type="text/javascript">
        function displayDifferential(link) { document.getElementById('differenceDataId').value = link.id; document.getElementById('downloadExcel').click(); }
        function popup(url) { window.open(url, '_blank', 'status=no,scrollbars=1,width=800,height=500'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:DropDownList ID="ddlBranch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBranch_SelectedValueChange" />
        <asp:DropDownList ID="ddlIsActive" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlIsActive_SelectedValueChange">
            <asp:ListItem Value="0">All</asp:ListItem>
            <asp:ListItem Value="1">Active</asp:ListItem>
            <asp:ListItem Value="2">InActive</asp:ListItem>
        </asp:DropDownList>
        <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        <asp:DropDownList ID="ddlType" runat="server">
            <asp:ListItem Value="">All</asp:ListItem>
            <asp:ListItem>SALE</asp:ListItem>
            <asp:ListItem>PURCHASE</asp:ListItem>
            <asp:ListItem>ADJUSTMENT</asp:ListItem>
        </asp:DropDownList>
        <asp:CheckBox ID="ChkException" runat="server" Text="Only Differences" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:HiddenField ID="differenceDataId" runat="server" />
        <asp:Button ID="downloadExcel" runat="server" Style="display:none" OnClick="DisplayDifferentialData" />
        <asp:DropDownList ID="cmbFormat" runat="server" Visible="false">
            <asp:ListItem>HTML</asp:ListItem>
            <asp:ListItem>Excel</asp:ListItem>
            <asp:ListItem>CSV</asp:ListItem>
            <asp:ListItem>Text</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnExcel" runat="server" Text="Export" Visible="false" OnClick="btnExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:DataGrid ID="dgReport" runat="server" />
        <asp:DataGrid ID="dgError" runat="server" />
    </form>
</body>
</html>
