<%@ Page Language="C#" AutoEventWireup="true" Inherits="ImportCustomerMasterCSV" %>
<!DOCTYPE html>
<html>
<head>
    <title>Customer Master Import</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Insert Customers</h3>
        <asp:Button ID="btnInsertDownload" runat="server" Text="Download Template" OnClick="btnInsertDownload_Click" />
        <asp:FileUpload ID="fupImportCSV" runat="server" />
        <asp:Button ID="btnValidateInsertCSV" runat="server" Text="Validate" OnClick="btnValidateInsertCSV_Click" />
        <asp:Button ID="btnImportInsertCSV" runat="server" Text="Import" Enabled="false" OnClick="btnImportInsertCSV_Click" />
        <asp:Label ID="lblCreateInsertMessage" runat="server" />
        <asp:Label ID="errCreateInsertLbl" runat="server" />
        <asp:Label ID="lblInsertMessage" runat="server" />
        <asp:Label ID="errInsertLbl" runat="server" />
        <h3>Update Customers</h3>
        <asp:Button ID="btnUpdateTemplate" runat="server" Text="Download Template" OnClick="btnUpdateTemplate_Click" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportUpdateCSV" runat="server" Text="Import" OnClick="btnImportUpdateCSV_click" />
        <asp:Label ID="lblUpdateMessage" runat="server" />
        <asp:Label ID="errUpdateLbl" runat="server" />
        <asp:DataGrid ID="dgIssueGrid" runat="server" />
    </form>
</body>
</html>
