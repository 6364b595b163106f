<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="Espirit.master" Inherits="DashBoard_NewDesign" Title="Dashboard" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript">
        function closebar() { var b = document.getElementById('unknownbar'); if (b) b.style.display = 'none'; }
        function showUnknownbar() { var b = document.getElementById('unknownbar'); if (b) b.style.display = ''; }
        function go(url) { var f = document.getElementById('<%= ifurl2.ClientID %>'); if (f) f.src = url; }
    </script>
    <div id="unknownbar">
        <asp:LinkButton ID="lnkBtnUnknownParty" runat="server" OnClick="lnkBtnUnknownParty_Click" />
        <asp:LinkButton ID="lnkBtnUnknownItem" runat="server" OnClick="lnkBtnUnknownItem_Click" />
    </div>
    <asp:Label ID="Label3" runat="server" Text="Dashboard" />
    <div id="inner1" runat="server">
        <asp:Panel ID="panelButton" runat="server" />
    </div>
    <asp:Accordion ID="UserAccordion" runat="server">
        <Panes>
            <asp:AccordionPane ID="AccordionPane1" runat="server">
                <Content>
                    <asp:Panel ID="UserReg" runat="server">
                        <asp:Label ID="lblPanelHeader" runat="server" />
                        <asp:Label ID="lblFromDate" runat="server" Text="From Date" />
                        <asp:TextBox ID="txtFromDate" runat="server" />
                        <asp:CalendarExtender ID="CalendarExtender3" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
                        <asp:Label ID="lblToDate" runat="server" Text="To Date" />
                        <asp:TextBox ID="txtToDate" runat="server" />
                        <asp:CalendarExtender ID="CalendarExtender4" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
                        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
                        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" OnClick="btnExportToExcel_Click" />
                    </asp:Panel>
                </Content>
            </asp:AccordionPane>
        </Panes>
    </asp:Accordion>
    <asp:Accordion ID="UserAccordion1" runat="server" OnItemCommand="UserAccordion1_ItemCommand">
        <Panes>
            <asp:AccordionPane ID="AccordionPane3" runat="server">
                <Content>
                    <div id="divPanelDashboard2" runat="server">
                        <asp:Panel ID="panelDashboard2" runat="server">
                            <asp:Label ID="lblDashBoard2" runat="server" />
                        </asp:Panel>
                        <iframe id="ifurl2" runat="server"></iframe>
                    </div>
                </Content>
            </asp:AccordionPane>
        </Panes>
    </asp:Accordion>
    <asp:Button ID="hiddenTargetControlForModalPopup" runat="server" Style="display:none" />
    <asp:ModalPopupExtender ID="programmaticModalPopup" runat="server" TargetControlID="hiddenTargetControlForModalPopup" PopupControlID="programmaticPopup" />
    <asp:Panel ID="programmaticPopup" runat="server" Style="display:none">
        <asp:Label ID="Label5" runat="server" />
    </asp:Panel>
</asp:Content>
