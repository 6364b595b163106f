<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorProductContribution" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Distributor Product Contribution</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        <asp:Label ID="lblFinancialYear" runat="server" Text="Financial Year" />
        <asp:DropDownList ID="cmbFYear" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="Month" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="ddlBrand" runat="server" />
        <asp:Button ID="btEnter" runat="server" Text="Enter" OnClientClick="location.href='DistributorProductContributionDetails.aspx?BId=' + encodeURIComponent(document.getElementById('ddlBrand').value) + '&DId=' + encodeURIComponent(document.getElementById('cmbDistributor').value) + '&FYear=' + encodeURIComponent(document.getElementById('cmbFYear').value) + '&Month=' + encodeURIComponent(document.getElementById('ddlMonth').value); return false;" />
    </form>
</body>
</html>
