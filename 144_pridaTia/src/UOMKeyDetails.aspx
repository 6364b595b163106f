<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.UOMKeyDetails" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>UOM Key Details</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblHeading" runat="server" />
        <asp:Label ID="lblUOMKey" runat="server" /> <asp:TextBox ID="txtUOMKey" runat="server" />
        <asp:Label ID="lblFormula" runat="server" Text="Formula" /> <asp:TextBox ID="txtFormula" runat="server" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
