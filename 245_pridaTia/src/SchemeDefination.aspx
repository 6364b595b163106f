<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.SchemeDefination" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Scheme Defination</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblSchemeArea" runat="server" Text="Scheme Area" />
        <asp:DropDownList ID="ddlSchemeArea" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSchemeArea_SelectedIndexChanged" />
        <asp:Label ID="lblSchemeName" runat="server" Text="Scheme Name" />
        <asp:DropDownList ID="ddlSchemeName" runat="server" />
        <asp:Button ID="btnSchemeDefine" runat="server" Text="Scheme Defination" OnClick="btnSchemeDefine_Click" />
        <asp:Button ID="ExportToExcel" runat="server" Text="Export to Excel" Enabled="false" OnClick="ExportToExcel_Click" />
        <asp:Button ID="ExportToPDF" runat="server" Text="Export to PDF" OnClick="ExportToPDF_Click" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
