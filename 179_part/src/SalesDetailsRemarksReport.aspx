<%@ Page Language="C#" AutoEventWireup="false" Inherits="SalesDetailsRemarksReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Sales Details Remarks Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" /> <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Button ID="btnImport" runat="server" Text="Show" OnClick="btnImport_Click" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" OnClick="btnExportToExcel_Click" />
        <asp:DataGrid ID="dgRemarks" runat="server" />
    </form>
</body>
</html>
