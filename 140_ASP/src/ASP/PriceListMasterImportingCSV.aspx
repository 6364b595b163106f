<%@ Page Language="C#" AutoEventWireup="true" Inherits="ASP.PriceListMasterImportingCSV" %>
<!DOCTYPE html>
<html>
<head>
    <title>Price List Master Import</title>
    <script type="text/javascript">
        // The template made on the server is sent as a zip by the hidden button.
        function DownloadFiles() { document.getElementById('btnHidden').click(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblHeading" runat="server" Text="Price List Master Import" />
        <asp:Accordion ID="MyAccordion" runat="server">
            <Panes>
                <asp:AccordionPane ID="AccordionPane3" runat="server">
                    <Header>Insert Price Lists</Header>
                    <Content>
                        <asp:Panel ID="Panel1" runat="server">
                            <asp:Button ID="btnInsertDownload" runat="server" Text="Download Template" OnClick="btnInsertDownload_Click" />
                            <asp:FileUpload ID="fileInsertImportCSV" runat="server" />
                            <asp:Button ID="btnInsertValidFile" runat="server" Text="Validate" OnClick="btnInsertValidFile_Click" />
                            <asp:Button ID="btnInsertImportFile" runat="server" Text="Import" Enabled="false" OnClick="btnInsertImportFile_Click" />
                            <asp:Label ID="errCreateInsertLbl" runat="server" />
                            <asp:Label ID="lblCreateInsertMessage" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
                <asp:AccordionPane ID="AccordionPane1" runat="server">
                    <Header>Update Price Lists</Header>
                    <Content>
                        <asp:Panel ID="InsertCSV" runat="server">
                            <asp:Button ID="btnUpdateDownload" runat="server" Text="Download Template" OnClick="btnUpdateDownload_Click" />
                            <asp:FileUpload ID="fileUpdateImportCSV" runat="server" />
                            <asp:Button ID="btnUpdateValidFile" runat="server" Text="Validate" OnClick="btnUpdateValidFile_Click" />
                            <asp:Button ID="btnUpdateImportFile" runat="server" Text="Import" Enabled="false" OnClick="btnUpdateImportFile_Click" />
                            <asp:Label ID="errUpdateLbl" runat="server" />
                            <asp:Label ID="lblCreateUpdateMessage" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
            </Panes>
        </asp:Accordion>
        <asp:Button ID="btnHidden" runat="server" Text="Download" style="display:none" OnClick="btnHidden_Click" />
        <asp:DataGrid ID="dgPriceListGrid" runat="server" />
    </form>
</body>
</html>
