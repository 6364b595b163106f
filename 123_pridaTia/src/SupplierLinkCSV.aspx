<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.SupplierLinkCSV" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Supplier Link CSV</title></head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Accordion ID="MyAccordion" runat="server">
            <Panes>
                <asp:AccordionPane ID="AccordionPane3" runat="server">
                    <Header><asp:Label ID="lblInsert" runat="server" Text="Template" /></Header>
                    <Content>
                        <asp:Panel ID="Panel2" runat="server">
                            <asp:Button ID="btnInsertDownload" runat="server" Text="Download Template" OnClick="btnInsertDownload_Click" />
                            <asp:Label ID="errCreateInsertLbl" runat="server" />
                            <asp:Label ID="lblCreateInsertMessage" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
                <asp:AccordionPane ID="AccordionPane2" runat="server">
                    <Header>Import</Header>
                    <Content>
                        <asp:Panel ID="Panel1" runat="server">
                            <asp:FileUpload ID="FileUpload1" runat="server" />
                            <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_click" />
                            <asp:Button ID="btnExportExcel" runat="server" Text="Export" OnClick="btnExportExcel_Click" />
                            <asp:Label ID="errLbl" runat="server" />
                            <asp:Label ID="lblMessage" runat="server" />
                            <div id="dvGrid" runat="server"><asp:GridView ID="grdIssueList" runat="server" /></div>
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
            </Panes>
        </asp:Accordion>
    </form>
</body>
</html>
