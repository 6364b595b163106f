<%@ Page Language="C#" AutoEventWireup="true" Inherits="PridaTia.SelsalixMasterTemplateImporting" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Master Template Importing</title>
    <script type="text/javascript">
        // The templates made on the server are sent as one zip by the hidden button.
        function DownloadFiles() { document.getElementById('btnHidden').click(); }
        // "All columns" ticks or clears every column of the update template.
        function checkColumns() {
            var all = document.getElementById('chkAllColumn').checked;
            var boxes = document.getElementById('chkMasterColumn').getElementsByTagName('input');
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = all;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblHeading" runat="server" Text="Master Template Importing" />
        <asp:Accordion ID="MyAccordion" runat="server">
            <Panes>
                <asp:AccordionPane ID="AccordionPane3" runat="server">
                    <Header>Download Insert Template</Header>
                    <Content>
                        <asp:Panel ID="Panel1" runat="server">
                            <asp:Label ID="lblInsert" runat="server" Text="Select Master :" />
                            <asp:CheckBoxList ID="chkTemplates" runat="server" />
                            <asp:Button ID="btnInsertDownload" runat="server" Text="Download" OnClick="btnInsertDownload_Click" />
                            <asp:Label ID="errCreateInsertLbl" runat="server" />
                            <asp:Label ID="lblCreateInsertMessage" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
                <asp:AccordionPane ID="AccordionPane1" runat="server">
                    <Header>Import Insert Template</Header>
                    <Content>
                        <asp:Panel ID="InsertCSV" runat="server">
                            <asp:Label ID="lblSelectMaster" runat="server" Text="Select Master :" />
                            <asp:RadioButtonList ID="rblTemplates" runat="server" />
                            <asp:FileUpload ID="fupImportCSV" runat="server" />
                            <asp:Button ID="btnValidate" runat="server" Text="Validate" OnClick="btnValidate_Click" />
                            <asp:Button ID="btnImportInsertCSV" runat="server" Text="Import" Enabled="false" OnClick="btnImportInsertCSV_Click" />
                            <asp:Button ID="btnDownloadIncorrectData" runat="server" Text="Download Incorrect Data" Visible="false" OnClick="btnDownloadIncorrectData_Click" />
                            <asp:Label ID="errInsertLbl" runat="server" />
                            <asp:Label ID="lblInsertMessage" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
                <asp:AccordionPane ID="AccordionPane4" runat="server">
                    <Header>Download Update Template</Header>
                    <Content>
                        <asp:Panel ID="Panel3" runat="server">
                            <asp:Label ID="lblUpdateDownloadTemplate" runat="server" Text="Select Master :" />
                            <asp:CheckBoxList ID="chkUpdateDownloadTemplate" runat="server" />
                            <asp:Button ID="btnUpdateDownloadTemplate" runat="server" Text="Download" OnClick="btnUpdateDownloadTemplate_Click" />
                            <asp:Label ID="errCreateUpdateLbl" runat="server" />
                            <asp:Label ID="lblCreateUpdateMessage" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
                <asp:AccordionPane ID="AccordionPane2" runat="server">
                    <Header>Import Update Template</Header>
                    <Content>
                        <asp:Panel ID="Panel2" runat="server">
                            <asp:Label ID="lblUpdateMaster" runat="server" Text="Select Master :" />
                            <asp:RadioButtonList ID="rblUpdateMaster" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rblUpdateMaster_SelectedIndexChanged" />
                            <asp:CheckBox ID="chkAllColumn" runat="server" Text="All Columns" />
                            <div id="div1" runat="server">
                                <asp:CheckBoxList ID="chkMasterColumn" runat="server" />
                            </div>
                            <asp:FileUpload ID="fuUpdateTemplate" runat="server" />
                            <asp:Button ID="btnValidateUpdateFile" runat="server" Text="Validate" OnClick="btnValidateUpdateFile_Click" />
                            <asp:Button ID="btnImportUpdateFile" runat="server" Text="Import" Enabled="false" OnClick="btnImportUpdateFile_Click" />
                            <asp:Button ID="btnDownloadIncorrectUpdateData" runat="server" Text="Download Incorrect Data" Visible="false" OnClick="btnDownloadIncorrectUpdateData_Click" />
                            <asp:Label ID="lblUpdateErrorMessage" runat="server" />
                            <asp:Label ID="lblUpdateSuccessMessage" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
            </Panes>
        </asp:Accordion>
        <asp:Button ID="btnHidden" runat="server" Text="" style="display:none" OnClick="btnHidden_Click" />
        <asp:DataGrid ID="dgIssueGrid" runat="server" AutoGenerateColumns="true" />
    </form>
</body>
</html>
