<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.DuplicateCustomerMapping" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head><title>Duplicate Customer Mapping</title></head>
<body>
    <form id="frmDCM" runat="server" enctype="multipart/form-data">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        CSV file (duplicate code, code it maps to) <asp:FileUpload ID="fileUpload" runat="server" />
        <asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="btnUpload_Click" />
        <asp:Label ID="lblError" runat="server" />
    </form>
</body>
</html>
