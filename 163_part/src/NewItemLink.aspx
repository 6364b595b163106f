<%@ Page Language="C#" AutoEventWireup="false" Inherits="NewItemLink" %>
<!DOCTYPE html>
<html>
<head>
    <title>Item Link</title>
    <script type="text/javascript">
        function ItemSelected(sender, e) { document.getElementById('hdfItemid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="errLbl" runat="server" />
        <asp:Label ID="lblItemCode" runat="server" />
        <asp:TextBox ID="txtCode" runat="server" ReadOnly="true" />
        <asp:Label ID="lblItemName" runat="server" />
        <asp:TextBox ID="txtName" runat="server" ReadOnly="true" />
        <asp:TextBox ID="txtBottlePerCase" runat="server" ReadOnly="true" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:TextBox ID="txtOpeningStock" runat="server" />
        <asp:RadioButtonList ID="rbtlQuantityIn" runat="server" RepeatDirection="Horizontal" />
        <asp:TextBox ID="txtDealerEndConv" runat="server" />
        <asp:TextBox ID="txtRemark" runat="server" />
        <asp:Label ID="lblItem" runat="server" />
        <asp:DropDownList ID="cmbItemName" runat="server" />
        <asp:TextBox ID="txtItemCode" runat="server" />
        <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtItemCode" ServicePath="Customer_history.asmx" ServiceMethod="GetItemname" MinimumPrefixLength="3" UseContextKey="true" OnClientItemSelected="ItemSelected" />
        <asp:HiddenField ID="hdfItemid" runat="server" />
        <asp:RadioButtonList ID="rblPreviousLink" runat="server" />
        <asp:Button ID="btUpdate" runat="server" Text="Update" />
        <asp:Button ID="btDelete" runat="server" Text="Delete" />
        <asp:Button ID="btCancel" runat="server" Text="Cancel" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
