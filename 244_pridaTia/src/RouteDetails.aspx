<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.RouteDetails" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="HEAD1" runat="server">
    <title>Route Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblName" runat="server" Text="Name :" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:Label ID="lblAlias" runat="server" Text="Alias :" />
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:Label ID="lblArea" runat="server" Text="Area :" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Button ID="btnAddArea" runat="server" Text="Add Area" OnClick="btnAddArea_Click" />
        <asp:ListBox ID="lstArea" runat="server" />
        <asp:Button ID="btnRemoveArea" runat="server" Text="Remove Area" OnClick="btnRemoveArea_Click" />
        <asp:Label ID="lblActive" runat="server" Text="Active :" />
        <asp:CheckBox ID="chkActive" runat="server" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
