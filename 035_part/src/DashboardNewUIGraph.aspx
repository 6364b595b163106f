<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashboardGraphReport" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Dashboard Graph</title>
    <script type="text/javascript">
        function showRegions() {
            var brands = document.getElementById('ddlBrand').value + document.getElementById('hfOtherBrands').value;
            PageMethods.JsonforFourReagion(document.getElementById('ddlMonth').value, brands, function (result) {
                document.getElementById('chart').textContent = result;
            });
            return false;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <asp:Label ID="lblmonth" runat="server" Text="Month : " />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:Label ID="lblBrand" runat="server" Text="Brand : " />
        <asp:DropDownList ID="ddlBrand" runat="server" />
        <asp:ListBox ID="lstOtherBrands" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
        <asp:Button ID="btnRemove" runat="server" Text="Remove" OnClick="btnRemove_Click" />
        <asp:ListBox ID="lstBrand" runat="server" />
        <asp:HiddenField ID="hfOtherBrands" runat="server" />
        <asp:Button ID="btnCreatePieChart" runat="server" Text="Create Chart" OnClientClick="return showRegions();" />
        <asp:HiddenField ID="HiddenField1" runat="server" />
        <asp:Label ID="lblLevel1" runat="server" />
        <asp:HiddenField ID="HiddenField2" runat="server" />
        <asp:Label ID="lblLevel2" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <div id="chart"></div>
    </form>
</body>
</html>
