<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.UserDetails" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>User Details</title>
    <script type="text/javascript">
        function getAreaTree() { window.open('ViewAreaTreeImage.aspx?parentName=UserDetails&Id=&AreaId=' + encodeURIComponent(document.getElementById('txtAreaID').value), 'ViewAreaTreeImage', 'status=no,width=490,height=610,left=230,top=80'); }
        function dbsrSelected(sender, e) { document.getElementById('hdfid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblUpdateMessage" runat="server" />
        Name <asp:TextBox ID="txtName" runat="server" />
        Address <asp:TextBox ID="txtAddress" runat="server" />
        Pin <asp:TextBox ID="txtPin" runat="server" />
        Phone <asp:TextBox ID="txtPhone" runat="server" />
        Fax <asp:TextBox ID="txtFax" runat="server" />
        Login <asp:TextBox ID="txtLogin" runat="server" />
        Email <asp:TextBox ID="txtEmail" runat="server" />
        ERP Code <asp:TextBox ID="txtERPCode" runat="server" />
        <asp:RegularExpressionValidator ID="RegularExpressionValidator7" runat="server" ControlToValidate="txtERPCode" />
        Type <asp:DropDownList ID="ddlUserType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUserType_SelectedIndexChanged" />
        <asp:Label ID="lblBranch" runat="server" /> <asp:DropDownList ID="ddlBranch" runat="server" />
        <asp:Label ID="lblClientId" runat="server" Text="Client" /> <asp:DropDownList ID="ddlClientId" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClientId_SelectedIndexChanged" />
        <asp:Label ID="lblArea" runat="server" /> <asp:TextBox ID="txtAreaName" runat="server" /><asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Button ID="btnGetAreaTree" runat="server" Text="..." CausesValidation="false" OnClick="btnGetAreaTree_Click" />
        <asp:Label ID="lblReportingArea" runat="server" /> <asp:TextBox ID="txtReportingArea" runat="server" /><asp:TextBox ID="txtRptAreaId" runat="server" />
        <asp:Label ID="lblParrent" runat="server" Text="Parent :" /> <asp:TextBox ID="txtParent" runat="server" /><asp:TextBox ID="txtUserID" runat="server" />
        <asp:RequiredFieldValidator ID="ReqParent" runat="server" ControlToValidate="txtParent" Enabled="false" />
        <asp:Button ID="btnGetUserTree" runat="server" Text="..." />
        <asp:DropDownList ID="ddlOtherType" runat="server" />
        <asp:DropDownList ID="ddlParent" runat="server" />
        <asp:Label ID="lblDBSR" runat="server" Text="Distributor Sales Representative" /> <asp:TextBox ID="txtDBSR" runat="server" />
        <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtDBSR" ServicePath="Customer_history.asmx" ServiceMethod="GetDistributorName" MinimumPrefixLength="1" OnClientItemSelected="dbsrSelected" />
        <asp:HiddenField ID="hdfid" runat="server" />
        <asp:CheckBox ID="chkActive" runat="server" Text="Active" Checked="true" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:Button ID="btnUpdate" runat="server" Text="Save" Enabled="false" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
        <asp:Button ID="btnAlertDetails" runat="server" Text="Alert Details" CausesValidation="false" OnClick="btnAlertDetails_Click" />
    </form>
</body>
</html>
