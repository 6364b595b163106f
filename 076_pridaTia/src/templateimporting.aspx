<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.TemplateImporting" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Template Importing</title>
    <script type="text/javascript">
        // The CSV files written on the server are sent as one zip by the hidden button.
        function DownloadFiles() { document.getElementById('btnHidden').click(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        Customers :
        <asp:DropDownList ID="ddlActive" runat="server">
            <asp:ListItem Value="0" Text="All" />
            <asp:ListItem Value="1" Text="Active" />
            <asp:ListItem Value="2" Text="Inactive" />
        </asp:DropDownList>
        <asp:GridView ID="gdv" runat="server" AutoGenerateColumns="false" DataKeyNames="Id" OnRowDataBound="gdv_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="Select">
                    <ItemTemplate><asp:CheckBox ID="chkSelect" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Template">
                    <ItemTemplate><asp:Label ID="lblTemplateName" runat="server" Text='<%# Eval("TemplateName") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Last Download">
                    <ItemTemplate>
                        <asp:Label ID="lblUploadDate" runat="server" Text='<%# Eval("UploadDate") %>' />
                        <asp:DropDownList ID="cmbUploadedDate" runat="server" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Message">
                    <ItemTemplate><asp:Label ID="lblMessage" runat="server" /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnTemplate" runat="server" Text="Download Template" OnClick="btnTemplate_Click" />
        <asp:Button ID="btnHidden" runat="server" Text="Download Files" OnClick="btnHidden_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="errLabel" runat="server" />
    </form>
</body>
</html>
