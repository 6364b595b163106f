<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.CloudConverterFilesUpload" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="MultipleFileUpload" Namespace="MultipleFileUpload" TagPrefix="m" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Cloud Converter Files Upload</title>
    <script type="text/javascript">
        // Run after Upload has staged the zip: asks again when the same file was sent for the month before
        // (hdnCheckStatus 1, the earlier upload in hdnmess), then sends it (btntrigger) or drops it (btndelete).
        function myFunction() {
            if (document.getElementById('hdnCheckStatus').value == '1' && !confirm(document.getElementById('hdnmess').value)) {
                document.getElementById('btndelete').click();
                return;
            }
            document.getElementById('btntrigger').click();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <div id="idFilters" runat="server">
            <label id="lblddldistri" runat="server"></label>
            <asp:DropDownList ID="ddldistri" runat="server" />
            <asp:DropDownList ID="ddlyear" runat="server" />
            <m:FileUpload ID="FileUpLoad" runat="server" AllowMultiple="true" />
            <asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="btnUpload_Click" />
            <asp:Button ID="btntrigger" runat="server" Text="Send" OnClick="btntrigger_Click" />
            <asp:Button ID="btndelete" runat="server" Text="Cancel" OnClick="btndelete_Click" />
        </div>
        <asp:Label ID="lblMessage" runat="server" />
        <asp:GridView ID="grdUploadFileData" runat="server" />
        <asp:HiddenField ID="hdnCheckStatus" runat="server" />
        <asp:HiddenField ID="hdnmess" runat="server" />
        <asp:HiddenField ID="hdnLabelName" runat="server" />
    </form>
</body>
</html>
