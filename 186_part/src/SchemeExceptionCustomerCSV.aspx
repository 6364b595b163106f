<%@ Page Language="C#" AutoEventWireup="true" Inherits="SchemeExceptionCustomerCSV" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Scheme Exception Customer CSV</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Panel ID="Panel1" runat="server">
            <ajaxToolkit:Accordion ID="MyAccordion" runat="server">
                <Panes>
                    <ajaxToolkit:AccordionPane ID="AccordionPane2" runat="server">
                        <Header>Scheme Exception Customer CSV (SchemeId,ControlId,ControlValue)</Header>
                        <Content>
                            <asp:FileUpload ID="FileUpload1" runat="server" />
                            <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_click" />
                            <asp:Label ID="errLbl" runat="server" />
                            <asp:Label ID="lblMessage" runat="server" />
                        </Content>
                    </ajaxToolkit:AccordionPane>
                </Panes>
            </ajaxToolkit:Accordion>
        </asp:Panel>
        <div id="dvGrid" runat="server">
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="gvSchemeExcepCustCSV" />
            <asp:DataGrid ID="gvSchemeExcepCustCSV" runat="server" PagerStyle-Visible="false" />
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="gvSchemeExcepCustCSV" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="gvSchemeExcepCustCSV" />
        </div>
    </form>
</body>
</html>
