<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorSalesEntryOnline" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Distributor Sales Entry Online</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblSelection" runat="server" Text="Sales Entry For" />
        <asp:RadioButtonList ID="rblSelection" runat="server" AutoPostBack="true" RepeatDirection="Horizontal" OnSelectedIndexChanged="rblSelection_SelectedIndexChanged">
            <asp:ListItem Value="0" Selected="True">Distributor</asp:ListItem>
            <asp:ListItem Value="1">Retailer</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Label ID="lblDistCust" runat="server" />
        <asp:DropDownList ID="ddlDistCust" runat="server" />
        <asp:Label ID="lblMonthYear" runat="server" Text="Month / Year" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" OnClick="btnDisplay_Click" />
        <asp:Label ID="lblError" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:UpdatePanel ID="uplGrid" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <asp:Panel ID="pnlGrid" runat="server">
                    <asp:GridView ID="grdSalesEntryAll" runat="server" AutoGenerateColumns="false" OnRowDataBound="Gridview2_RowDataBound">
                        <Columns>
                            <asp:TemplateField HeaderText="ID">
                                <ItemTemplate>
                                    <asp:Label ID="lblID" runat="server" Text='<%# Eval("ID") %>' />
                                    <asp:Label ID="lblBPC" runat="server" Text='<%# Eval("BPC") %>' Visible="false" />
                                </ItemTemplate>
                            </asp:TemplateField>
                            <asp:BoundField DataField="Item" HeaderText="SKU" />
                            <asp:BoundField DataField="OPENINGSTOCK_CASES" HeaderText="Opening Cases" />
                            <asp:BoundField DataField="OPENINGSTOCK_UNIT" HeaderText="Opening Units" />
                            <asp:BoundField DataField="PURCHASES_CASES" HeaderText="Purchases Cases" />
                            <asp:BoundField DataField="PURCHASES_UNIT" HeaderText="Purchases Units" />
                            <asp:TemplateField HeaderText="Sale Cases">
                                <ItemTemplate><asp:TextBox ID="txtSaleCases" runat="server" AutoPostBack="true" OnTextChanged="GridSalesTextBox_textchanged" /></ItemTemplate>
                            </asp:TemplateField>
                            <asp:TemplateField HeaderText="Sale Units">
                                <ItemTemplate><asp:TextBox ID="txtSaleUnit" runat="server" AutoPostBack="true" OnTextChanged="GridSalesTextBox_textchanged" /></ItemTemplate>
                            </asp:TemplateField>
                            <asp:TemplateField HeaderText="Sales Cases" />
                            <asp:TemplateField HeaderText="Sales Units" />
                            <asp:BoundField DataField="TRANSIT_CASES" HeaderText="Transit Cases" />
                            <asp:BoundField DataField="TRANSIT_UNIT" HeaderText="Transit Units" />
                            <asp:TemplateField HeaderText="Closing Cases">
                                <ItemTemplate><asp:TextBox ID="txtClosingCases" runat="server" AutoPostBack="true" OnTextChanged="GridClosingTextBox_textchanged" /></ItemTemplate>
                            </asp:TemplateField>
                            <asp:TemplateField HeaderText="Closing Units">
                                <ItemTemplate><asp:TextBox ID="txtClosingUnit" runat="server" AutoPostBack="true" OnTextChanged="GridClosingTextBox_textchanged" /></ItemTemplate>
                            </asp:TemplateField>
                            <asp:TemplateField HeaderText="Closing Stock Cases" />
                            <asp:TemplateField HeaderText="Closing Stock Units" />
                        </Columns>
                    </asp:GridView>
                </asp:Panel>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <asp:Panel ID="Panel1" runat="server">
                    <asp:GridView ID="grdSalesEntryOne" runat="server" AutoGenerateColumns="false" ShowFooter="true" OnRowDataBound="grdSalesEntryOne_RowDataBound" OnRowCommand="grdSalesEntryOne_RowCommand" OnRowDeleting="grdSalesEntryOne_RowDeleting">
                        <Columns>
                            <asp:TemplateField HeaderText="ID">
                                <ItemTemplate>
                                    <asp:Label ID="lblID" runat="server" Text='<%# Eval("ID") %>' />
                                    <asp:Label ID="lblBPC" runat="server" Text='<%# Eval("BPC") %>' Visible="false" />
                                </ItemTemplate>
                            </asp:TemplateField>
                            <asp:TemplateField HeaderText="SKU">
                                <ItemTemplate>
                                    <asp:DropDownList ID="ddlItemBrand" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlItemBrand_SelectedIndexChanged"><asp:ListItem>Select</asp:ListItem></asp:DropDownList>
                                    <asp:ImageButton ID="imgbtndelete" runat="server" CommandName="Delete" AlternateText="Delete" OnClick="imgbtndelete_Click" />
                                </ItemTemplate>
                            </asp:TemplateField>
                            <asp:BoundField DataField="OPENINGSTOCK_CASES" HeaderText="Opening Cases" />
                            <asp:BoundField DataField="OPENINGSTOCK_UNIT" HeaderText="Opening Units" />
                            <asp:BoundField DataField="PURCHASES_CASES" HeaderText="Purchases Cases" />
                            <asp:BoundField DataField="PURCHASES_UNIT" HeaderText="Purchases Units" />
                            <asp:TemplateField HeaderText="Sale Cases">
                                <ItemTemplate><asp:TextBox ID="txtSaleCases" runat="server" AutoPostBack="true" OnTextChanged="GridSalesTextBox_textchanged" /></ItemTemplate>
                            </asp:TemplateField>
                            <asp:TemplateField HeaderText="Sale Units">
                                <ItemTemplate><asp:TextBox ID="txtSaleUnit" runat="server" AutoPostBack="true" OnTextChanged="GridSalesTextBox_textchanged" /></ItemTemplate>
                            </asp:TemplateField>
                            <asp:TemplateField HeaderText="Sales Cases" />
                            <asp:TemplateField HeaderText="Sales Units" />
                            <asp:BoundField DataField="TRANSIT_CASES" HeaderText="Transit Cases" />
                            <asp:BoundField DataField="TRANSIT_UNIT" HeaderText="Transit Units" />
                            <asp:TemplateField HeaderText="Closing Cases">
                                <ItemTemplate><asp:TextBox ID="txtClosingCases" runat="server" AutoPostBack="true" OnTextChanged="GridClosingTextBox_textchanged" /></ItemTemplate>
                            </asp:TemplateField>
                            <asp:TemplateField HeaderText="Closing Units">
                                <ItemTemplate><asp:TextBox ID="txtClosingUnit" runat="server" AutoPostBack="true" OnTextChanged="GridClosingTextBox_textchanged" /></ItemTemplate>
                            </asp:TemplateField>
                            <asp:TemplateField HeaderText="Closing Stock Cases" />
                            <asp:TemplateField HeaderText="Closing Stock Units" />
                            <asp:TemplateField>
                                <FooterTemplate><asp:ImageButton ID="btnAddNewRow" runat="server" AlternateText="Add" OnClick="btnAddNewRow_Click" /></FooterTemplate>
                            </asp:TemplateField>
                        </Columns>
                    </asp:GridView>
                </asp:Panel>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <asp:Panel ID="pnlSizeOnColumn" runat="server">
                    <asp:GridView ID="grdSizeOnColumn" runat="server" AutoGenerateColumns="false" OnRowDataBound="grdSizeOnColumn_RowDataBound" />
                </asp:Panel>
            </ContentTemplate>
        </asp:UpdatePanel>
        <div id="DIV1" runat="server">
            <asp:Label ID="lblInfo" runat="server" />
        </div>
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    </form>
</body>
</html>
