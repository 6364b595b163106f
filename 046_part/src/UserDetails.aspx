<%@ Page Language="C#" AutoEventWireup="false" Inherits="UserDetails" %>
<!DOCTYPE html>
<html>
<head><title>User Details</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        Name <asp:TextBox ID="txtName" runat="server" />
        Address <asp:TextBox ID="txtAddress" runat="server" />
        Pin <asp:TextBox ID="txtPin" runat="server" />
        Phone <asp:TextBox ID="txtPhone" runat="server" />
        Fax <asp:TextBox ID="txtFax" runat="server" />
        Login <asp:TextBox ID="txtLogin" runat="server" />
        Email <asp:TextBox ID="txtEmail" runat="server" />
        ERP Code <asp:TextBox ID="txtERPCode" runat="server" />
        Type <asp:DropDownList ID="ddlUserType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUserType_SelectedIndexChanged" />
        <asp:Label ID="lblBranch" runat="server" /> <asp:DropDownList ID="ddlBranch" runat="server" />
        <asp:Label ID="lblClientId" runat="server" Text="Client" /> <asp:DropDownList ID="ddlClientId" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClientId_SelectedIndexChanged" />
        <asp:Label ID="lblArea" runat="server" /> <asp:TextBox ID="txtAreaName" runat="server" /><asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Button ID="btnGetAreaTree" runat="server" Text="..." OnClick="btnGetAreaTree_Click" />
        <asp:Label ID="lblReportingArea" runat="server" /> <asp:TextBox ID="txtReportingArea" runat="server" /><asp:TextBox ID="txtRptAreaId" runat="server" />
        <asp:Label ID="lblParrent" runat="server" Text="Parent :" /> <asp:TextBox ID="txtParent" runat="server" /><asp:TextBox ID="txtUserID" runat="server" />
        <asp:RequiredFieldValidator ID="ReqParent" runat="server" ControlToValidate="txtParent" Enabled="false" />
        <asp:Button ID="btnGetUserTree" runat="server" Text="..." />
        <asp:DropDownList ID="ddlOtherType" runat="server" />
        <asp:DropDownList ID="ddlParent" runat="server" />
        <asp:Label ID="lblDBSR" runat="server" Text="Distributor Sales Representative" /> <asp:TextBox ID="txtDBSR" runat="server" />
        <asp:HiddenField ID="hdfid" runat="server" />
        <asp:CheckBox ID="chkActive" runat="server" Text="Active" Checked="true" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:Button ID="btnUpdate" runat="server" Text="Save" Enabled="false" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
        <asp:Button ID="btnAlertDetails" runat="server" Text="Alert Details" OnClick="btnAlertDetails_Click" />
    </form>
</body>
</html>
