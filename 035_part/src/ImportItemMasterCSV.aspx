<%@ Page Language="C#" AutoEventWireup="true" Inherits="ImportItemMasterCSV" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Import Item Master CSV</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblHeading" runat="server" Text="Import Item Master CSV" />
        <asp:Accordion ID="MyAccordion" runat="server">
            <Panes>
                <asp:AccordionPane ID="AccordionPane3" runat="server">
                    <Content>
                        <asp:Panel ID="Panel1" runat="server">
                            <asp:Label ID="lblInsert" runat="server" Text="Insert Template" />
                            <asp:Button ID="btnInsertDownload" runat="server" Text="Download" OnClick="btnInsertDownload_Click" />
                            <asp:Label ID="lblUpdate" runat="server" Text="Update Template" />
                            <asp:Button ID="btnUpdateTemplate" runat="server" Text="Download" OnClick="btnUpdateTemplate_Click" />
                            <asp:Label ID="Label3" runat="server" Text="Update Sequence Template" />
                            <asp:Button ID="btnUpdateSeqTemplate" runat="server" Text="Download" OnClick="btnUpdateSeqTemplateDownload_Click" />
                            <asp:Label ID="errCreateInsertLbl" runat="server" />
                            <asp:Label ID="lblCreateInsertMessage" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
                <asp:AccordionPane ID="AccordionPane1" runat="server">
                    <Content>
                        <asp:Panel ID="InsertCSV" runat="server">
                            <asp:FileUpload ID="fupImportCSV" runat="server" />
                            <asp:Button ID="btnValidate" runat="server" Text="Validate" OnClick="btnValidateInsertCSV_Click" />
                            <asp:Button ID="btnImportInsertCSV" runat="server" Text="Import" Enabled="false" OnClick="btnImportInsertCSV_Click" />
                            <asp:Label ID="errInsertLbl" runat="server" />
                            <asp:Label ID="lblInsertMessage" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
                <asp:AccordionPane ID="AccordionPane2" runat="server">
                    <Content>
                        <asp:Panel ID="UpdateCSV" runat="server">
                            <asp:FileUpload ID="FileUpload1" runat="server" />
                            <asp:Button ID="btnImportUpdateCSV" runat="server" Text="Import" OnClick="btnImportUpdateCSV_click" />
                            <asp:Label ID="errUpdateLbl" runat="server" />
                            <asp:Label ID="lblUpdateMessage" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
                <asp:AccordionPane ID="AccordionPane4" runat="server">
                    <Content>
                        <asp:Panel ID="Panel2" runat="server">
                            <asp:FileUpload ID="FileUpload2" runat="server" />
                            <asp:Button ID="btnUpdateItemSequence" runat="server" Text="Import" OnClick="btnUpdateItemSequence_Click" />
                            <asp:Label ID="Label1" runat="server" />
                            <asp:Label ID="Label2" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
            </Panes>
        </asp:Accordion>
        <asp:DataGrid ID="dgIssueGrid" runat="server" />
    </form>
</body>
</html>
