<%@ Page Language="C#" AutoEventWireup="true" Inherits="ItemLinkCSV" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Item Link CSV</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Button ID="btnInsertDownload" runat="server" Text="Download Template" OnClick="btnInsertDownload_Click" />
        <asp:Label ID="lblCreateInsertMessage" runat="server" />
        <asp:Label ID="errCreateInsertLbl" runat="server" />
        <div>
            <asp:FileUpload ID="fuBrowseFile" runat="server" />
            <asp:Button ID="btnValidate" runat="server" Text="Validate" OnClick="btnValidate_Click" />
            <asp:Button ID="btnImportCSV" runat="server" Text="Import CSV" Enabled="false" OnClick="btnImportCSV_Click" />
            <asp:Label ID="lblImportCSVMessage" runat="server" />
            <asp:Label ID="errImportCSV" runat="server" />
        </div>
        <div>
            <asp:FileUpload ID="FileUpload1" runat="server" />
            <asp:Button ID="btnValidateExcel" runat="server" Text="Validate File" OnClick="btnValidateExcel_Click" />
            <asp:Button ID="btnImportExcel" runat="server" Text="Import" Enabled="false" OnClick="btnImportExcel_click" />
            <asp:Label ID="lblMessage" runat="server" />
            <asp:Label ID="errLbl" runat="server" />
        </div>
        <asp:Button ID="btnInvalidExport" runat="server" Text="Export Invalid Entries" Visible="false" OnClick="btnExportExcel_Click" />
        <asp:GridView ID="grdIssueList" runat="server" />
    </form>
</body>
</html>
