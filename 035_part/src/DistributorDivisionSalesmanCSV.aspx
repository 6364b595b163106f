<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorDivisionSalesmanCSV" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Division Salesman CSV</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:HiddenField ID="hdnTemplateId" runat="server" />
        <asp:Button ID="btnDownloadTemplate" runat="server" Text="Download Template" OnClick="btnDownloadTemplate_Click" />
        <asp:Button ID="btnInsertTemplate" runat="server" Text="Insert Template" OnClick="btnInsertTemplate_Click" />
        <div id="divControlFilter" runat="server">
            <asp:RadioButton ID="rbDisDivVerification" runat="server" GroupName="Template" Text="Distributor Division Verification" AutoPostBack="true" OnCheckedChanged="rbDisDivVerification_CheckedChanged" />
            <asp:RadioButton ID="rbDisDivSalesman" runat="server" GroupName="Template" Text="Distributor Division Salesman" Checked="true" AutoPostBack="true" OnCheckedChanged="rbDisDivSalesman_CheckedChanged" />
        </div>
        <div id="divDownloadTemplate" runat="server">
            <asp:Button ID="btnDownloadCSV" runat="server" Text="Download CSV" OnClick="btnDownloadCSV_Click" />
        </div>
        <div id="divInsertTemplate" runat="server">
            <asp:Label ID="lblInsert" runat="server" />
            <asp:FileUpload ID="fupImportCSV" runat="server" />
            <asp:Button ID="btnValidateCSV" runat="server" Text="Validate CSV" OnClick="btnValidateCSV_Click" />
            <asp:Button ID="btnInsertCSV" runat="server" Text="Insert CSV" Enabled="false" OnClick="btnInsertCSV_Click" />
        </div>
        <asp:Label ID="successMsg" runat="server" />
        <asp:Label ID="errorMsg" runat="server" />
        <asp:DataGrid ID="dgInvalid" runat="server" />
    </form>
</body>
</html>
