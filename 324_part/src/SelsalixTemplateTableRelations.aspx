<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelsalixTemplateTableRelations" %>
<!DOCTYPE html>
<html>
<head>
    <title>Selsalix Template Table Relations</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblBaseTable" runat="server" Text="Base Table :" />
        <asp:DropDownList ID="ddlBaseTable" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBaseTable_SelectedIndexChanged" />
        <asp:Label ID="lblBaseTableColumn" runat="server" Text="Base Table Column :" />
        <asp:DropDownList ID="ddlBaseTableColumn" runat="server" />
        <asp:Label ID="lblReferenceTable" runat="server" Text="Reference Table :" />
        <asp:DropDownList ID="ddlReferenceTable" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlReferenceTable_SelectedIndexChanged" />
        <asp:Label ID="lblReferenceTableColumn" runat="server" Text="Reference Table Column :" />
        <asp:DropDownList ID="ddlReferenceTableColumn" runat="server" />
        <asp:Button ID="btnAddGrid" runat="server" Text="Add" OnClick="btnAddGrid_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" />
        <asp:GridView ID="gvTableRealations" runat="server" AutoGenerateColumns="true" DataKeyNames="BaseTable,BaseTableColumn,RefrenceTable,ReferenceColumn"
            OnRowEditing="gvTableRealations_RowEditing" OnRowDeleting="gvTableRealations_RowDeleting">
            <Columns>
                <asp:CommandField ShowEditButton="true" ShowDeleteButton="true" />
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnSave" runat="server" Text="Save" />
        <asp:Button ID="btnAddToDtails" runat="server" Text="Add To Details" Visible="false" OnClick="btnAddToDtails_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
    </form>
</body>
</html>
