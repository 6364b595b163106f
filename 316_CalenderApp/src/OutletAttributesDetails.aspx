<%@ Page Language="C#" AutoEventWireup="true" Inherits="OutletAttributesDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Outlet Attributes Details</title>
    <script type="text/javascript">
        function CustomerSelected(source, e) { document.getElementById('hdfCustomerid').value = e.get_value(); document.getElementById('btnCallMethod').click(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:TextBox ID="txtCustomerCode" runat="server" OnTextChanged="txtCustomerCode_TextChanged" />
        <asp:AutoCompleteExtender ID="CustAutoCompleteExtender1" runat="server" TargetControlID="txtCustomerCode" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomername" MinimumPrefixLength="3" OnClientItemSelected="CustomerSelected" />
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <asp:Button ID="btnCallMethod" runat="server" Text="Show" OnClick="btnCallMethod_Click" />
        <asp:Label ID="lblDisplayPhone" runat="server" />
        <asp:Label ID="lblDisplayEmail" runat="server" />
        <asp:Label ID="lblDisplayLicNo" runat="server" />
        <asp:Label ID="lblDisplayAddress" runat="server" />
        <asp:Label ID="lblDisplayFax" runat="server" />
        <asp:Label ID="lblDisplayCDOS" runat="server" />
        <asp:TextBox ID="txtOwnerName" runat="server" />
        <asp:TextBox ID="txtOPhone" runat="server" />
        <asp:TextBox ID="txtOEmail" runat="server" />
        <asp:TextBox ID="txtOBirthday" runat="server" />
        <asp:TextBox ID="txtManagerName" runat="server" OnTextChanged="txtManagerName_TextChanged" />
        <asp:TextBox ID="txtMPhone" runat="server" />
        <asp:TextBox ID="txtMEmail" runat="server" />
        <asp:TextBox ID="txtMBirthday" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:DropDownList ID="ddlOutletClass" runat="server" />
        <asp:DropDownList ID="ddlOutletType" runat="server" />
        <asp:RadioButtonList ID="rbtlContacted" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rbtlContacted_SelectedIndexChanged">
            <asp:ListItem Value="Yes" /><asp:ListItem Value="No" />
        </asp:RadioButtonList>
        <asp:Label ID="lblContractStart" runat="server" Text="Contract Start" Visible="false" />
        <asp:Label ID="lblFromDt" runat="server" Visible="false" />
        <asp:Label ID="lblContractFinish" runat="server" Text="Contract Finish" Visible="false" />
        <asp:Label ID="lblToDt" runat="server" Visible="false" />
        <asp:TextBox ID="txtNoteBox" runat="server" TextMode="MultiLine" />
        <asp:TextBox ID="txtLandmark" runat="server" />
        <asp:TextBox ID="txtPan" runat="server" />
        <asp:RadioButtonList ID="rbtlRiskCategory" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="High" /><asp:ListItem Value="Medium" /><asp:ListItem Value="Low" />
        </asp:RadioButtonList>
        <asp:RadioButtonList ID="rbtlListedOnMenu" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="Yes" /><asp:ListItem Value="No" />
        </asp:RadioButtonList>
        <asp:RadioButtonList ID="rbtlOwnership" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="Owned" /><asp:ListItem Value="Rented" />
        </asp:RadioButtonList>
        <asp:RadioButtonList ID="rbtlSourcing" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="Distributor" /><asp:ListItem Value="Wholesaler" />
        </asp:RadioButtonList>
        <asp:Panel ID="Panel1" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblSaveMsg" runat="server" />
    </form>
</body>
</html>
