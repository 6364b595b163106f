<%@ Page Language="C#" AutoEventWireup="true" Inherits="ImportTargetMasterCSV" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Import Target Master CSV</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblHeading" runat="server" Text="Import Target Master CSV" />
        <asp:Accordion ID="MyAccordion" runat="server">
            <Panes>
                <asp:AccordionPane ID="AccordionPane3" runat="server">
                    <Content>
                        <asp:Panel ID="Panel1" runat="server">
                            <asp:Label ID="lblInsert" runat="server" Text="Insert Template" />
                            <asp:CheckBox ID="chkTargetMasterDwnload" runat="server" Text="Target Master" />
                            <asp:CheckBox ID="chkTargetDetailsDwnload" runat="server" Text="Target Details" />
                            <asp:Button ID="btnInsertDownload" runat="server" Text="Download" OnClick="btnInsertDownload_Click" />
                            <asp:Label ID="errCreateInsertLbl" runat="server" />
                            <asp:Label ID="lblCreateInsertMessage" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
                <asp:AccordionPane ID="AccordionPane1" runat="server">
                    <Content>
                        <asp:Panel ID="InsertCSV" runat="server">
                            <asp:RadioButton ID="radioTargetMaster" runat="server" GroupName="ImportType" Text="Target Master" Checked="true" />
                            <asp:RadioButton ID="radioTargetDetails" runat="server" GroupName="ImportType" Text="Target Details" />
                            <asp:FileUpload ID="fupImportCSV" runat="server" />
                            <asp:Button ID="btnValidate" runat="server" Text="Validate" OnClick="btnValidateInsertCSV_Click" />
                            <asp:Button ID="btnImportInsertCSV" runat="server" Text="Import" Enabled="false" OnClick="btnImportInsertCSV_Click" />
                            <asp:Button ID="btnImportUpdateCSV" runat="server" Text="Update" Enabled="false" OnClick="btnImportUpdateCSV_Click" />
                            <asp:Label ID="errInsertLbl" runat="server" />
                            <asp:Label ID="lblInsertMessage" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
            </Panes>
        </asp:Accordion>
        <asp:DataGrid ID="dgIssueGrid" runat="server" />
    </form>
</body>
</html>
