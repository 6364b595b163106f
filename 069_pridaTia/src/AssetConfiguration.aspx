<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.AssetConfiguration" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Asset Configuration</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Table ID="tbl" runat="server" />
        <asp:PlaceHolder ID="TextBoxPlaceHolder" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="ConfirmButton" runat="server" Text="OK" OnClick="ConfirmButton_Click" />
    </form>
</body>
</html>
