<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.DelhiShelfAllocation" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Shelf Allocation</title>
</head>
<body>
    <form id="frmDelhiShelf" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="hdnDelhiShelfId" runat="server" />
        <asp:Button ID="btnDownloadTemplate" runat="server" Text="Download Template" OnClick="btnDownloadTemplate_Click" />
        <asp:Button ID="btnInsertTemplate" runat="server" Text="Import Template" OnClick="btnInsertTemplate_Click" />
        <asp:Button ID="btnShelfDetails" runat="server" Text="Shelf Details" OnClick="btnShelfDetails_Click" />
        <div id="divControlFilter" runat="server">
            <div id="divDownloadTemplate" runat="server">
                <asp:Button ID="btnInsertDownload" runat="server" Text="Download" OnClick="btnInsertDownload_Click" />
                <asp:Label ID="errCreateInsertLbl" runat="server" />
                <asp:Label ID="lblCreateInsertMessage" runat="server" />
            </div>
            <div id="divInsertTemplate" runat="server">
                <asp:Label ID="Label1" runat="server" Text="Select CSV File" />
                <asp:FileUpload ID="fupImportCSV" runat="server" />
                <asp:Button ID="btnValidate" runat="server" Text="Validate" OnClick="btnValidate_Click" />
                <asp:Button ID="btnImportInsertCSV" runat="server" Text="Import" Enabled="false" OnClick="btnImportInsertCSV_Click" />
                <asp:Button ID="btnDownloadIncorrectData" runat="server" Text="Download Incorrect Data" OnClick="btnDownloadIncorrectData_Click" />
                <asp:Label ID="errInsertLbl" runat="server" />
                <asp:Label ID="lblInsertMessage" runat="server" />
            </div>
        </div>
        <asp:DataGrid ID="dgDelhiShelfGrid" runat="server" />
    </form>
</body>
</html>
