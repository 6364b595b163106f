<%@ Page Language="C#" AutoEventWireup="true" Inherits="WeeklyPlanCSV" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Weekly Plan CSV</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Accordion ID="UserAccordion" runat="server">
            <Panes>
                <asp:AccordionPane ID="AccordionPane1" runat="server">
                    <Header>Create CSV</Header>
                    <Content>
                        <asp:Panel ID="CreateExcel" runat="server">
                            <asp:Label ID="lblDistributor" runat="server" />
                            <asp:DropDownList ID="ddlExecutive" runat="server" />
                            Year <asp:DropDownList ID="ddlFinacialYear" runat="server" />
                            Month <asp:DropDownList ID="ddlMonthName" runat="server" />
                            <asp:Button ID="btnCreateBrandExcel" runat="server" OnClick="btnCreateBrandExcel_click" />
                            <asp:Button ID="btnCreatePartyExcel" runat="server" OnClick="btnCreatePartyExcel_click" />
                            <asp:Label ID="lblCreateMessage" runat="server" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
                <asp:AccordionPane ID="AccordionPane2" runat="server">
                    <Header>Import CSV</Header>
                    <Content>
                        <asp:Panel ID="Panel1" runat="server">
                            <asp:FileUpload ID="FileUpload1" runat="server" />
                            <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_click" />
                            <asp:Label ID="lblMessage" runat="server" />
                            <asp:ListBox ID="lstImportMessage" runat="server" Visible="false" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
            </Panes>
        </asp:Accordion>
    </form>
</body>
</html>
