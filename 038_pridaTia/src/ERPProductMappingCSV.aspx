<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.ERPProductMappingCSV" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>ERP Product Mapping CSV</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_click" />
        <asp:Label ID="errLbl" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <div id="dvGrid" runat="server">
            <asp:DataGrid ID="gvERPProdMapCSV" runat="server" />
        </div>
    </form>
</body>
</html>
