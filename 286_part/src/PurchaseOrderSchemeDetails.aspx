<%@ Page Language="C#" AutoEventWireup="true" Inherits="PurchaseOrderSchemeDetails" %>
<%@ Register Assembly="MultipleFileUpload" Namespace="MultipleFileUpload" TagPrefix="m" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>PO Scheme Details</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:Label ID="lblHeadMode" runat="server" /> PO Scheme
        Scheme Name <asp:TextBox ID="txtSchemeName" runat="server" />
        From <asp:TextBox ID="cboFromDate" runat="server" />
        To <asp:TextBox ID="cboToDate" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" /> <asp:ListBox ID="cboDistributor" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblProduct" runat="server" /> <asp:ListBox ID="cboProduct" runat="server" SelectionMode="Multiple" />
        Rule <asp:TextBox ID="txtSchemeRule" runat="server" />
        Benefits <asp:TextBox ID="txtSchemeBenefit" runat="server" />
        Remarks <asp:TextBox ID="txtRemarks" runat="server" />
        Documents <m:FileUpload ID="btnUploadFile" runat="server" AllowMultiple="true" onchange="document.getElementById('hdnFiles').value = Array.prototype.map.call(this.files, function (f) { return f.name; }).join(',');" />
        <asp:HiddenField ID="hdnFiles" runat="server" />
        <asp:HiddenField ID="hdfExistedFiles" runat="server" />
        <asp:PlaceHolder ID="SelectedFiles" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:Label ID="lblErrorMessage" runat="server" />
    </form>
</body>
</html>
