<%@ Page Language="C#" AutoEventWireup="true" Inherits="CustomerHistory" %>
<!DOCTYPE html>
<html>
<head>
    <title>Customer History</title>
    <script type="text/javascript">
        function CustomerSelected(source, e) { document.getElementById('hdfCustomerid').value = e.get_value(); }
        // A brand's row (its +/- image) shows or hides the item rows under it, up to the next brand or total.
        function toggleRows(img) {
            var row = img.closest('table').closest('tr'), show = img.src.indexOf('plus') >= 0;
            img.src = show ? 'minus.gif' : 'plus.gif';
            for (var r = row.nextElementSibling; r && r.cells[1].innerText.trim() == '' && r.cells[2].innerText.indexOf('TOTAL') != 0; r = r.nextElementSibling) r.style.display = show ? '' : 'none';
        }
        function ToggleMain(img, index, page) { toggleRows(img); }
        function Toggle(img, index, page) { toggleRows(img); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="DivCustomer" runat="server">
            <asp:Label ID="lblCustomer" runat="server" />
            <asp:TextBox ID="txt_customer" runat="server" />
            <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txt_customer" />
            <asp:AutoCompleteExtender ID="AutoCompleteExtender1" runat="server" TargetControlID="txt_customer" ServicePath="Customer_history.asmx" ServiceMethod="GetCust_name" MinimumPrefixLength="3" OnClientItemSelected="CustomerSelected" />
        </div>
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <asp:Label ID="lblCustomerNameMaster" runat="server" Visible="false" />
        <asp:Label ID="lblItem" runat="server" />
        <asp:RadioButtonList ID="rbnType" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="0">All</asp:ListItem>
            <asp:ListItem Value="1">Sale</asp:ListItem>
        </asp:RadioButtonList>
        <asp:RadioButtonList ID="rbnOrderBy" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="0">Name</asp:ListItem>
            <asp:ListItem Value="1">Sequence</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Button ID="btnDisplay" runat="server" Text="Display" OnClick="btnDisplay_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" OnClick="btnExcel_Click" />
        <asp:Button ID="btnText" runat="server" Text="Text" OnClick="btnText_Click" />
        <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add to Favourites" OnClick="lnkBtnFavoutrite_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <input type="hidden" id="txtHidden" runat="server" />
        <input type="hidden" id="txtHiddenMain" runat="server" />
        <asp:Accordion ID="accCustHistory" runat="server" Visible="false">
            <Panes>
                <asp:AccordionPane ID="accPanGroupCust" runat="server">
                    <Content>
                        <asp:DataGrid ID="dgGroupCustomerHistory" runat="server" AutoGenerateColumns="false" OnItemCommand="dgGroupCustomerHistory_ItemCommand" OnItemDataBound="dgGroupCustomerHistory_ItemDataBound">
                            <Columns>
                                <asp:TemplateColumn>
                                    <ItemTemplate>
                                        <asp:LinkButton ID="lnkParty" runat="server" Text='<%# Eval("Party") %>' CommandName='<%# Eval("Party") %>' CommandArgument='<%# Eval("CustomerId") %>' />
                                        <asp:GridView ID="grdGroupFirm" runat="server" OnRowDataBound="GridView11_RowDataBound">
                                            <Columns><asp:TemplateField><ItemTemplate></ItemTemplate></asp:TemplateField></Columns>
                                        </asp:GridView>
                                    </ItemTemplate>
                                </asp:TemplateColumn>
                            </Columns>
                        </asp:DataGrid>
                    </Content>
                </asp:AccordionPane>
                <asp:AccordionPane ID="accPanGroupTotal" runat="server">
                    <Content>
                        <asp:GridView ID="grdCustAndTotal" runat="server" OnRowDataBound="GridView1_RowDataBound">
                            <Columns><asp:TemplateField><ItemTemplate></ItemTemplate></asp:TemplateField></Columns>
                        </asp:GridView>
                    </Content>
                </asp:AccordionPane>
            </Panes>
        </asp:Accordion>
    </form>
</body>
</html>
