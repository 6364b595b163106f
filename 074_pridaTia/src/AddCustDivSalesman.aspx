<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.AddCustDivSalesman" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Customer Division Salesman</title>
    <script type="text/javascript">
        function CustomerSelected(source, e) { document.getElementById('hdfCustomerid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDisplay" runat="server" />
        <asp:Label ID="lblCustomer" runat="server" />
        <asp:TextBox ID="txt_customer" runat="server" />
        <asp:AutoCompleteExtender ID="CustAutoCompleteExtender1" runat="server" TargetControlID="txt_customer" ServiceMethod="GetCustName" UseContextKey="true" MinimumPrefixLength="3" OnClientItemSelected="CustomerSelected" />
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:CheckBox ID="chkAll" runat="server" Text="All" AutoPostBack="true" OnCheckedChanged="chkAll_CheckedChanged" />
        <asp:ListBox ID="lbDivision" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblSalesman" runat="server" />
        <asp:DropDownList ID="cmbSalesman" runat="server" />
        <asp:Button ID="btAdd" runat="server" Text="Update" />
        <asp:Button ID="btDelete" runat="server" Text="Delete" Visible="false" />
        <asp:Button ID="btCancel" runat="server" Text="Cancel" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblInsertMessage" runat="server" />
    </form>
</body>
</html>
