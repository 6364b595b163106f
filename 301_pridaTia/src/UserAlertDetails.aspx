<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.UserAlertDetails" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>User Alert Details</title>
</head>
<body>
    <form id="frmUserAlertDetails" runat="server">
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:PlaceHolder ID="PlaceHolder1" runat="server">
            <table id="dynamicTable" runat="server"></table>
        </asp:PlaceHolder>
        <asp:Label ID="lblError" runat="server" />
        <asp:Label ID="lblMsg" runat="server" />
    </form>
</body>
</html>
