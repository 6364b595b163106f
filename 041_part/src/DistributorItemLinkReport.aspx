<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorItemLinkReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Item Link Report</title>
    <script type="text/javascript">
        function DistributorSelected(source, e) { document.getElementById('hdfDistributorid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:TextBox ID="txt_Distributor" runat="server" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txt_Distributor" />
        <asp:AutoCompleteExtender ID="CustAutoCompleteExtender1" runat="server" TargetControlID="txt_Distributor" ServicePath="Customer_history.asmx" ServiceMethod="GetDistributorName" MinimumPrefixLength="3" OnClientItemSelected="DistributorSelected" />
        <asp:HiddenField ID="hdfDistributorid" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
        <asp:Button ID="btnRemove" runat="server" Text="Remove" OnClick="btnRemove_Click" />
        <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" Enabled="false" OnClick="btnExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDistItemLink" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgDistItemLink" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDistItemLink" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDistItemLink" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
