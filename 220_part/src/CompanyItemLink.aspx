<%@ Page Language="C#" AutoEventWireup="true" Inherits="CompanyItemLink" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Company Item Link</title>
    <script type="text/javascript">
        function ItemSelected(sender, e) { document.getElementById('hdfItemid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="errLbl" runat="server" />
        <asp:Label ID="lblItemCode" runat="server" /> <asp:Label ID="txtCode" runat="server" />
        <asp:Label ID="lblItemName" runat="server" /> <asp:Label ID="txtName" runat="server" />
        <asp:Label ID="lblItem" runat="server" />
        <asp:TextBox ID="txtItemCode" runat="server" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtItemCode" />
        <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtItemCode" ServicePath="Customer_history.asmx" ServiceMethod="GetItemname" MinimumPrefixLength="1" OnClientItemSelected="ItemSelected" />
        <asp:HiddenField ID="hdfItemid" runat="server" />
        <asp:DropDownList ID="cmbItemName" runat="server" />
        <asp:Label ID="lblLinkedItemName" runat="server" /> <asp:Label ID="LinkItemName" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btUpdate" runat="server" Text="Link" OnClick="btUpdate_Click" />
        <asp:Button ID="btCancel" runat="server" Text="Cancel" OnClick="btCancel_Click" />
    </form>
</body>
</html>
