<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.HistoricalDataDifference" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Historical Data Difference</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        Branch <asp:DropDownList ID="ddlBranch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBranch_SelectedIndexChanged" />
        Distributor <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" OnClick="btnExcel_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:GridView ID="gvDistFileStatus" runat="server" />
    </form>
</body>
</html>
