<%@ Page Language="C#" AutoEventWireup="true" Inherits="CustomerLinkCSV" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Customer Link CSV</title></head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Button ID="btnInsertDownload" runat="server" Text="Download Template" OnClick="btnInsertDownload_Click" />
        <asp:Label ID="errCreateInsertLbl" runat="server" />
        <asp:Label ID="lblCreateInsertMessage" runat="server" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnValidateCSV" runat="server" Text="Validate" OnClick="btnValidateCSV_click" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export" OnClick="btnExportExcel_Click" />
        <asp:Label ID="errLbl" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:GridView ID="grdIssueList" runat="server" />
    </form>
</body>
</html>
