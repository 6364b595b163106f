<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorProductContributionExcel" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Distributor Product Contribution Excel</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Accordion ID="UserAccordion" runat="server">
            <Panes>
                <asp:AccordionPane ID="AccordionPane1" runat="server">
                    <Content>
                        <asp:Panel ID="CreateExcel" runat="server">
                            <asp:DropDownList ID="ddlFinacialYear" runat="server" />
                            <asp:DropDownList ID="ddlMonthName" runat="server" />
                            <asp:Label ID="lblDistributor" runat="server" />
                            <asp:CheckBoxList ID="chkListDistributor" runat="server" />
                            <asp:Button ID="btnCreateExcel" runat="server" Text="Create Excel" OnClick="btnCreateExcel_click" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
                <asp:AccordionPane ID="AccordionPane2" runat="server">
                    <Content>
                        <asp:Panel ID="Panel1" runat="server">
                            <asp:FileUpload ID="FileUpload1" runat="server" />
                            <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_click" />
                        </asp:Panel>
                    </Content>
                </asp:AccordionPane>
            </Panes>
        </asp:Accordion>
    </form>
</body>
</html>
