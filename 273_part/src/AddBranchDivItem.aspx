<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.AddBranchDivItem" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Add Branch Division Item</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblBranch" runat="server" />
        <asp:DropDownList ID="cmbBranch" runat="server" AutoPostBack="true" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="cmbDivision" runat="server" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:CheckBoxList ID="CheckBoxList1" runat="server" />
        <asp:Button ID="btSelect" runat="server" Text="Select" />
        <asp:Label ID="lblItem" runat="server" />
        <asp:Button ID="btGetItems" runat="server" />
        <asp:CheckBoxList ID="CheckBoxList2" runat="server" />
        <asp:Button ID="btAdd" runat="server" Text="Add" Enabled="false" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
