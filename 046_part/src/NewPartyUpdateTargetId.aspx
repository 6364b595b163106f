<%@ Page Language="C#" AutoEventWireup="true" Inherits="NewPartyUpdateTargetId" %>
<!DOCTYPE html>
<html>
<head><title>Item Link Update Through CSV</title></head>
<body>
    <form id="form1" runat="server">
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import" Enabled="false" OnClick="btnImportExcel_click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export Invalid Entries" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnDownload" runat="server" Text="Download Template" OnClick="btnDownload_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="errLbl" runat="server" />
        <asp:Label ID="lblCreateInsertMessage" runat="server" />
        <asp:Label ID="errCreateInsertLbl" runat="server" />
        <asp:GridView ID="grdIssueList" runat="server" />
    </form>
</body>
</html>
