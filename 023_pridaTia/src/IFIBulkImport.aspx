<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.IFIBulkImport" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>IFI Bulk Import</title>
    <script type="text/javascript">
        // The header's select-all box checks or clears every distributor's box.
        function toggleCheckboxes(header) {
            var boxes = document.getElementById('gridView').getElementsByTagName('input');
            for (var i = 0; i < boxes.length; i++)
                if (boxes[i].type == 'checkbox' && boxes[i] != header && !boxes[i].disabled) boxes[i].checked = header.checked;
        }
        // A distributor's box clears select-all when it is cleared.
        function checkSelectAll(box) {
            var header = document.getElementById('gridView').getElementsByTagName('input')[0];
            if (!box.checked && header && header.type == 'checkbox') header.checked = false;
        }
        function ShowIcon() { document.getElementById('importingIcon').style.display = ''; }
        function HideIcon() { document.getElementById('importingIcon').style.display = 'none'; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="HiddenField1" runat="server" />
        <asp:HiddenField ID="isDistSelected" runat="server" />
        Distributor / ERP Code : <asp:TextBox ID="txtSearch" runat="server" />
        <asp:Button ID="btnGetDetails" runat="server" Text="Get Details" OnClick="btnGetDetails_Click" />
        <input type="checkbox" id="chkShowGridView1" runat="server" /> Show imported distributors
        <asp:Button ID="btnStartImporting" runat="server" Text="Start Importing" OnClick="btnStartImporting_Click" OnClientClick="ShowIcon();" />
        <span id="importingIcon" style="display:none">Importing...</span>
        <asp:UpdatePanel ID="updatePanelImportingStatus" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <asp:Label ID="lblImportingStatus" runat="server" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Label ID="lblDataNotFound" runat="server" Visible="false" />
        <asp:Panel ID="panelHeading1" runat="server" Visible="false">Distributors to import</asp:Panel>
        <asp:Panel ID="gridPanel" runat="server" Visible="false">
            <asp:GridView ID="gridView" runat="server" DataKeyNames="DistributorId" AllowPaging="true" PageSize="20"
                OnPageIndexChanging="gridView_PageIndexChanging" OnRowDataBound="gridView_RowDataBound">
                <Columns>
                    <asp:TemplateField>
                        <HeaderTemplate><asp:CheckBox ID="chkSelectAll" runat="server" /></HeaderTemplate>
                        <ItemTemplate><asp:CheckBox ID="checkbox" runat="server" /></ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
        </asp:Panel>
        <asp:Panel ID="panelHeading2" runat="server" Visible="false">Imported distributors</asp:Panel>
        <asp:Panel ID="gridPanel1" runat="server" Visible="false">
            <asp:GridView ID="gridView1" runat="server" />
        </asp:Panel>
    </form>
</body>
</html>
