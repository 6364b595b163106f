<%@ Page Language="C#" AutoEventWireup="true" Inherits="ImportCustomerLinkingExceptionTemplate" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Import Customer Linking Exception Template</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:HiddenField ID="hdnTemplateId" runat="server" />
        <asp:Button ID="btnDownloadTemplate" runat="server" Text="Download Template" OnClick="btnDownloadTemplate_Click" />
        <asp:Button ID="btnInsertTemplate" runat="server" Text="Import Template" OnClick="btnInsertTemplate_Click" />
        <div id="divControlFilter" runat="server">
            <div id="divDownloadTemplate" runat="server">
                <asp:RadioButtonList ID="rbnType" runat="server">
                    <asp:ListItem Value="New" Selected="True">New</asp:ListItem>
                    <asp:ListItem Value="Linked">Linked</asp:ListItem>
                </asp:RadioButtonList>
                <asp:Label ID="lblState" runat="server" />
                <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
                <asp:ListBox ID="lstUser" runat="server" SelectionMode="Multiple" AutoPostBack="true" OnSelectedIndexChanged="ddlUser_SelectedIndexChanged" />
                <asp:Label ID="lblDistributor" runat="server" />
                <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
                <asp:CheckBox ID="chkDistributor" runat="server" />
                <asp:Button ID="btnInsertDownload" runat="server" Text="Create Template" OnClick="btnInsertDownload_Click" />
                <asp:ImageButton ID="btnExport" runat="server" AlternateText="Download" OnClick="btnDownload_click" />
                <asp:Label ID="errCreateInsertLbl" runat="server" />
                <asp:Label ID="lblCreateInsertMessage" runat="server" />
            </div>
            <div id="divInsertTemplate" runat="server">
                <asp:FileUpload ID="fupImportCSV" runat="server" />
                <asp:Button ID="btnValidate" runat="server" Text="Validate" OnClick="btnValidate_Click" />
                <asp:Button ID="btnImportInsertCSV" runat="server" Text="Import" Enabled="false" OnClick="btnImportInsertCSV_Click" />
                <asp:Button ID="btnDownloadIncorrectData" runat="server" Text="Download Incorrect Data" Visible="false" OnClick="btnDownloadIncorrectData_Click" />
                <asp:Label ID="errInsertLbl" runat="server" />
                <asp:Label ID="lblInsertMessage" runat="server" />
            </div>
        </div>
        <asp:DataGrid ID="dgIssueGrid" runat="server" />
    </form>
</body>
</html>
