<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.NewSuppLink" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Supplier Link</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="errLbl" runat="server" />
        <asp:Label ID="lblSupplierCode" runat="server" Text="Supplier Code :" /> <asp:Label ID="txtCode" runat="server" />
        <asp:Label ID="lblSupplierName" runat="server" Text="Supplier Name :" /> <asp:Label ID="txtName" runat="server" />
        <asp:Label ID="lblLicenceType" runat="server" Text="Licence Type :" /> <asp:Label ID="txtLicenceType" runat="server" />
        <asp:Label ID="lblLicenceNo" runat="server" Text="Licence No :" /> <asp:Label ID="txtLicenceNo" runat="server" />
        <asp:Label ID="lblArea" runat="server" Text="Area :" /> <asp:Label ID="txtArea" runat="server" />
        <asp:Label ID="lblSupplier" runat="server" Text="Supplier :" />
        <asp:DropDownList ID="cmbSupplierName" runat="server" />
        <asp:TextBox ID="txtSupplier" runat="server" />
        <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtSupplier" UseContextKey="true" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender2" runat="server" TargetControlID="txtSupplier" WatermarkText="Type a name" />
        <asp:HiddenField ID="hdfSupplierid" runat="server" />
        <asp:Button ID="btUpdate" runat="server" Text="Update" />
        <asp:Button ID="btDelete" runat="server" Text="Delete" />
        <asp:Button ID="btCancel" runat="server" Text="Cancel" />
    </form>
</body>
</html>
