<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="FileImportApproval" Title="File Import Approval" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript">
        function changelabel(message) { document.getElementById('ctl00_ContentPlaceHolder1_lblFileStatus').value = message; }
    </script>
    <asp:TextBox ID="lblFileStatus" runat="server" ReadOnly="true" />
    <asp:Label ID="Label1" runat="server" Text="Approval of the imported files is not required." Visible="false" />
    <asp:DataGrid ID="dgFileImport" runat="server" AutoGenerateColumns="false" OnItemCommand="dgFileImport_ItemCommand" OnItemDataBound="dgFileImport_ItemDataBound" OnPreRender="dgFileImport_PreRender">
        <Columns>
            <asp:TemplateColumn HeaderText="Distributor">
                <ItemTemplate><asp:LinkButton ID="lblDistName" runat="server" Text='<%# Eval("name") %>' CommandArgument="Distributor" /></ItemTemplate>
            </asp:TemplateColumn>
            <asp:TemplateColumn HeaderText="Id">
                <ItemTemplate><asp:TextBox ID="txtId" runat="server" ReadOnly="true" Text='<%# Eval("ID") %>' /></ItemTemplate>
            </asp:TemplateColumn>
            <asp:TemplateColumn HeaderText="File Name">
                <ItemTemplate><asp:LinkButton ID="lblFileName" runat="server" Text='<%# Eval("FileName") %>' CommandArgument='<%# Eval("FileName") %>' /></ItemTemplate>
            </asp:TemplateColumn>
            <asp:BoundColumn DataField="FileType" HeaderText="File Type" />
            <asp:TemplateColumn HeaderText="File Size">
                <ItemTemplate><asp:Label ID="lblFileSize" runat="server" Text='<%# Eval("fileSize") %>' /> <%# Eval("fileSizeOld") %></ItemTemplate>
            </asp:TemplateColumn>
            <asp:TemplateColumn HeaderText="LM DB Sale">
                <ItemTemplate><asp:TextBox ID="txtLMDB" runat="server" ReadOnly="true" Text='<%# Eval("LM_DBSale") %>' /></ItemTemplate>
            </asp:TemplateColumn>
            <asp:TemplateColumn HeaderText="CM DB Sale">
                <ItemTemplate><asp:TextBox ID="txtCMDB" runat="server" ReadOnly="true" Text='<%# Eval("CM_DBSale") %>' /></ItemTemplate>
            </asp:TemplateColumn>
            <asp:TemplateColumn HeaderText="LM File Sale">
                <ItemTemplate><asp:TextBox ID="txtLMFile" runat="server" ReadOnly="true" Text='<%# Eval("LM_FileSale") %>' /></ItemTemplate>
            </asp:TemplateColumn>
            <asp:TemplateColumn HeaderText="CM File Sale">
                <ItemTemplate><asp:TextBox ID="txtCMFile" runat="server" ReadOnly="true" Text='<%# Eval("CM_FileSale") %>' /></ItemTemplate>
            </asp:TemplateColumn>
            <asp:TemplateColumn HeaderText="Approval">
                <ItemTemplate>
                    <asp:RadioButtonList ID="chkApproved" runat="server" RepeatDirection="Horizontal">
                        <asp:ListItem Value="0" Text="Pending" Selected="True" />
                        <asp:ListItem Value="1" Text="Approve" />
                        <asp:ListItem Value="2" Text="Reject" />
                    </asp:RadioButtonList>
                    <asp:TextBox ID="txtHashCode" runat="server" style="display:none" Text='<%# Eval("HashCode") %>' />
                    <asp:TextBox ID="txtApproved" runat="server" style="display:none" Text='<%# Eval("Approved") %>' />
                    <asp:TextBox ID="txtRejected" runat="server" style="display:none" Text='<%# Eval("Rejected") %>' />
                </ItemTemplate>
            </asp:TemplateColumn>
            <asp:TemplateColumn HeaderText="Status">
                <ItemTemplate><asp:Label ID="lblStatus" runat="server" /></ItemTemplate>
            </asp:TemplateColumn>
        </Columns>
    </asp:DataGrid>
    <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
</asp:Content>
