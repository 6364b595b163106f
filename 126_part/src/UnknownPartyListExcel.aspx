<%@ Page Language="C#" AutoEventWireup="true" Inherits="UnknownPartyListExcel" %>
<!DOCTYPE html>
<html>
<head><title>Unknown Party List</title></head>
<body>
    <form id="UnknownPartyForm" runat="server" enctype="multipart/form-data">
        Classification
        <asp:DropDownList ID="ddlClassification" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClassification_SelectedValueChange">
            <asp:ListItem Value="0" Text="Select" />
            <asp:ListItem Value="1" Text="Unknown Party" />
            <asp:ListItem Value="2" Text="Unknown Item" />
        </asp:DropDownList>
        <table id="tblClassification" runat="server">
            <tr><td>
                <asp:Label ID="lblBranch" runat="server" Text="Branch" />
                <asp:DropDownList ID="ddlBranch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBranch_SelectedValueChange" />
                <asp:Label ID="lblDistributor" runat="server" Text="Distributor" />
                <asp:DropDownList ID="ddlDistributor" runat="server" />
                <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" OnClick="btnExportExcel_Click" />
            </td></tr>
            <tr><td>
                <asp:FileUpload ID="FileUpload" runat="server" />
                <asp:Button ID="btnvalidateExcel" runat="server" Text="Validate" OnClick="btnValidateExcel_Click" />
                <asp:Button ID="btnexportToExcel" runat="server" Text="Export Invalid Records" OnClick="btnExportInValidToExcel_click" />
                <asp:Button ID="btnImport" runat="server" Text="Import" OnClick="btnImportExcel_Click" />
                <asp:Button ID="btnExportValidToExcel" runat="server" Text="Export Valid Records" OnClick="btnExportValidToExcel_click" />
                <asp:Button ID="btnImportedToExcel" runat="server" Text="Export Imported Records" OnClick="btnImportedToExcel_click" />
            </td></tr>
        </table>
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Label ID="lblSuccessMessage" runat="server" />
        <asp:Label ID="lblErrorSuccessMessage" runat="server" />
        <asp:Label ID="lblExportSucMsg" runat="server" />
        <asp:GridView ID="dgInvalidData" runat="server" OnRowDataBound="OnRowDataBound" />
    </form>
</body>
</html>
