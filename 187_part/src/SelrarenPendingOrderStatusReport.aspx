<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelrarenPendingOrderStatusReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Pending Order Status Report</title>
    <script type="text/javascript">
        function getAreaTree() { window.open('ViewAreaTreeImage.aspx?parentName=SelrarenPendingOrderStatusReport&Id=&AreaId=' + encodeURIComponent(document.getElementById('txtAreaID').value), 'ViewAreaTreeImage', 'status=no,width=490,height=610,left=230,top=80'); }
    </script>
</head>
<body>
    <form id="frmPendingOrderStatus" runat="server">
        <asp:LinkButton ID="AreaLinkBtn" runat="server" Text="Area" OnClick="AreaLinkBtn_Click" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:DropDownList ID="ddlExecutive" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
