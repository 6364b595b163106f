<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.ResendNOCLink" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>NOC Distributors and Resend NOC Link</title>
    <script type="text/javascript">
        function showPanel(id, el) {
            document.getElementById('nocDistBulkUpload').style.display = id == 'nocDistBulkUpload' ? 'block' : 'none';
            document.getElementById('resendNOC').style.display = id == 'resendNOC' ? 'block' : 'none';
            document.getElementById('selectedPanel').value = id;
        }
        function initializeMultiselect() { }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <input type="hidden" id="selectedPanel" runat="server" />
        <asp:HiddenField ID="hdnIsPostback" runat="server" />
        <a href="javascript:__doPostBack('nocDistBulkUpload','')">NOC Distributors Bulk Upload</a>
        <a href="javascript:__doPostBack('resendNOC','')">Resend NOC Link</a>
        <div id="nocDistBulkUpload">
            <asp:CheckBox ID="chkNocTemplate" runat="server" Text="NOC Template" />
            <asp:Button ID="btnDownloadTemplate" runat="server" Text="Download" OnClick="btnDownloadTemplate_Click" />
            <asp:FileUpload ID="fileUpload" runat="server" />
            <asp:Button ID="btnValidate" runat="server" Text="Validate" OnClick="btnValidate_Click" />
            <asp:Button ID="btnImport" runat="server" Text="Import" OnClick="btnImport_Click" />
            <asp:Label ID="lblMessage" runat="server" />
            <asp:GridView ID="gvErrorValidation" runat="server" />
        </div>
        <div id="resendNOC">
            <asp:ListBox ID="lstChannelPartner" runat="server" SelectionMode="Multiple" />
            <asp:DropDownList ID="ddlLinkType" runat="server">
                <asp:ListItem Value="1" Text="NOC link to the distributor" />
                <asp:ListItem Value="2" Text="NOC link to the approver" />
            </asp:DropDownList>
            <asp:Label ID="lblNOC" runat="server" />
            <asp:Button ID="btnPreview" runat="server" Text="Preview" OnClick="btnPreview_Click" />
            <asp:Button ID="btnSendLink" runat="server" Text="Send Link" OnClick="btnSendLink_Click" />
            <asp:Label ID="lblResendMessage" runat="server" />
            <asp:GridView ID="gvSelectedPreview" runat="server" />
        </div>
    </form>
</body>
</html>
