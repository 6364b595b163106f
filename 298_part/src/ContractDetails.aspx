<%@ Page Language="C#" AutoEventWireup="true" Inherits="ContractDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Contract Details</title>
    <script type="text/javascript">
        function CustomerSelected(source, eventArgs) { document.getElementById('<%= hdfUserId.ClientID %>').value = eventArgs.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        User Type <asp:DropDownList ID="ddlAllocationFor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlAllocationFor_SelectedIndexChanged" />
        Customer <asp:TextBox ID="txtUser" runat="server" />
        <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtUser" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" UseContextKey="true" MinimumPrefixLength="3" OnClientItemSelected="CustomerSelected" />
        <asp:HiddenField ID="hdfUserId" runat="server" />
        Asset Type <asp:DropDownList ID="ddlAssetType" runat="server" />
        From Date <asp:TextBox ID="txtFromDate" runat="server" />
        To Date <asp:TextBox ID="txtToDate" runat="server" />
        Images <asp:FileUpload ID="fuImageUpload" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
