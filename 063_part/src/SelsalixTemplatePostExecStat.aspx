<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelsalixTemplatePostExecStat" %>
<!DOCTYPE html>
<html>
<head><title>Template Post Process Executables</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        Executable <asp:TextBox ID="txtPostprocExec" runat="server" />
        Sequence <asp:TextBox ID="txtSequance" runat="server" />
        <asp:Button ID="btnAddGrid" runat="server" Text="Add" OnClick="btnAddGrid_Click" />
        <asp:Button ID="btnChangeSequence" runat="server" Text="Change Sequence" Visible="false" OnClick="btnChangeSequence_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" Visible="false" OnClick="btnReset_Click" />
        <asp:Button ID="btnSave" runat="server" Text="Save" Visible="false" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" Visible="false" OnClick="btnCancel_Click" />
        <asp:Button ID="btnAddToTemplateDetails" runat="server" Text="Add To Template" Visible="false" OnClick="btnAddToTemplateDetails_Click" />
        <asp:GridView ID="dgTemplateMasters" runat="server" AutoGenerateColumns="false" OnSelectedIndexChanged="dgTemplateMasters_SelectedIndexChanged" OnRowEditing="dgTemplateMasters_RowEditing" OnRowDeleting="dgTemplateMasters_RowDeleting">
            <Columns>
                <asp:CommandField ShowSelectButton="true" />
                <asp:CommandField ShowEditButton="true" ShowDeleteButton="true" />
                <asp:BoundField DataField="PostProcessExecutable" HeaderText="Executable" />
                <asp:BoundField DataField="Sequence" HeaderText="Sequence" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
