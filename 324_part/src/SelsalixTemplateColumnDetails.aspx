<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelsalixTemplateColumnDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Selsalix Template Column Details</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        Sequence <asp:TextBox ID="txtColumnSequance" runat="server" />
        Column Name <asp:TextBox ID="txtColumnName" runat="server" />
        Column Width <asp:TextBox ID="txtColumnWidth" runat="server" />
        <asp:Label ID="lblBaseTable" runat="server" Text="Base Table :" />
        <asp:DropDownList ID="ddlBaseTable" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBaseTable_SelectedIndexChanged" />
        <asp:Label ID="lblBaseTableColumn" runat="server" Text="Base Table Column :" />
        <asp:DropDownList ID="ddlBaseTableColumn" runat="server" />
        <asp:Label ID="lblReferenceTable" runat="server" Text="Reference Table :" />
        <asp:DropDownList ID="ddlReferenceTable" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlReferenceTable_SelectedIndexChanged" />
        <asp:Label ID="lblReferenceTableColumn" runat="server" Text="Reference Table Column :" />
        <asp:DropDownList ID="ddlReferenceTableColumn" runat="server" />
        Default Value <asp:TextBox ID="txtDefaultVal" runat="server" />
        Group <asp:DropDownList ID="ddlGroupId" runat="server" />
        Criteria Clause <asp:TextBox ID="txtCriteriaCluase" runat="server" />
        Rule <asp:DropDownList ID="ddlValRuleId" runat="server" />
        Validation Message <asp:TextBox ID="txtValidationMsg" runat="server" />
        <asp:CheckBox ID="chkVisible" runat="server" Text="Visible" />
        <asp:CheckBox ID="chkIsNumericValid" runat="server" Text="Numeric" />
        <asp:CheckBox ID="chkIsBit" runat="server" Text="Bit" />
        <asp:CheckBox ID="chkIsIDValidation" runat="server" Text="ID Validation" />
        <asp:CheckBox ID="chkIsDuplicate" runat="server" Text="Duplicate" />
        <asp:CheckBox ID="chkIsCompulsary" runat="server" Text="Compulsory" />
        <asp:CheckBox ID="chkIsPrimary" runat="server" Text="Primary" />
        <asp:HiddenField ID="hfColDetails" runat="server" />
        <asp:Button ID="btnAddGrid" runat="server" Text="Add" OnClick="btnAddGrid_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:GridView ID="gvColumnDetails" runat="server" AutoGenerateColumns="true"
            DataKeyNames="ColumnName,ColumnWidth,Sequence,BaseTable,BaseTableColumn,ReferenceTable,ReferenceColumn,GroupId,RuleId,Visible,IsBit,IsCompulsory,IsDuplicate,IsNumericValidation,IsPrimary,IsIDValidation"
            OnRowEditing="gvColumnDetails_RowEditing" OnRowDeleting="gvColumnDetails_RowDeleting" OnRowCancelingEdit="gvColumnDetails_RowCancelingEdit">
            <Columns>
                <asp:CommandField ShowEditButton="true" ShowDeleteButton="true" />
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnChangeColumnSeq" runat="server" Text="Change Column Sequence" OnClick="btnChangeColumnSeq_Click" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Button ID="btnAddToDtails" runat="server" Text="Add To Details" Visible="false" OnClick="btnAddToDtails_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
        <asp:Button ID="btnCancel1" runat="server" Text="Cancel" OnClick="btnCancel1_Click" />
    </form>
</body>
</html>
