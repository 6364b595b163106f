<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelsalixTemplateDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Selsalix Template Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        <asp:Panel ID="Panel1" runat="server">
            <asp:Label ID="lblTemplateName" runat="server" Text="Template Name" />
            <asp:TextBox ID="txtTemplateName" runat="server" />
            <asp:HiddenField ID="hdfTemplateMasterId" runat="server" />
            <asp:Label ID="lblTemplateType" runat="server" Text="Template Type" />
            <asp:DropDownList ID="ddlTemplateType" runat="server">
                <asp:ListItem Text="Master" />
                <asp:ListItem Text="Form" />
            </asp:DropDownList>
            <asp:RadioButton ID="rbtInsertTemplate" runat="server" GroupName="TemplateMode" Text="Insert" Checked="true" />
            <asp:RadioButton ID="rbtUpdateTemplate" runat="server" GroupName="TemplateMode" Text="Update" />
            <asp:CheckBox ID="chkVisible" runat="server" Text="Visible" />
            <asp:Button ID="btnAddNewColumn" runat="server" Text="Add Columns" OnClick="btnAddNewColumn_Click" />
            <asp:Button ID="btnAddTableRelations" runat="server" Text="Add Table Relations" OnClick="btnAddTableRelations_Click" />
            <asp:Button ID="btnAddToDtails" runat="server" Text="" style="display:none" /><!-- the column and relation popups click it when they hand their rows over -->
            <asp:Button ID="btnAddPostProcExecutable" runat="server" Text="Add Post Process Executables" OnClick="btnAddPostProcExecutable_Click" />
            <div id="PopUps" runat="server">
                <asp:HiddenField ID="hdValue" runat="server" />
                <asp:Button ID="Button1" runat="server" Text="" style="display:none" />
                <asp:ListBox ID="lbNodes" runat="server" />
            </div>
            <asp:Label ID="lblErrorMsg" runat="server" />
            <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
            <asp:Button ID="btnAdd" runat="server" Text="Add" />
            <asp:Button ID="btnDelete" runat="server" Text="Delete" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
        </asp:Panel>
    </form>
</body>
</html>
