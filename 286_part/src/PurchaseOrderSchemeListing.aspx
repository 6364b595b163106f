<%@ Page Language="C#" AutoEventWireup="true" Inherits="PurchaseOrderSchemeListing" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>PO Scheme Listing</title>
</head>
<body>
    <form id="form1" runat="server">
        Scheme Name <asp:TextBox ID="txtSchemeName" runat="server" />
        From <asp:TextBox ID="cboFromDate" runat="server" />
        To <asp:TextBox ID="cboToDate" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <a href="#" onclick="window.open('PurchaseOrderSchemeDetails.aspx?Id=', 'POScheme', 'width=700,height=600'); return false;">Add New</a>
        <asp:Label ID="lblErrorMessage" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="schemeDistributors" OnCommand="dgLeftNav_Command1" />
        <asp:DataGrid ID="schemeDistributors" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Scheme Name">
                    <ItemTemplate>
                        <a href="#" onclick="window.open('PurchaseOrderSchemeDetails.aspx?Id=<%# Eval("Id") %>', 'POScheme', 'width=700,height=600'); return false;"><%# Eval("SchemeName") %></a>
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="FromDate" HeaderText="From" />
                <asp:BoundColumn DataField="ToDate" HeaderText="To" />
                <asp:BoundColumn DataField="SchemeRule" HeaderText="Rule" />
                <asp:BoundColumn DataField="Benefits" HeaderText="Benefits" />
                <asp:BoundColumn DataField="Remark" HeaderText="Remark" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="schemeDistributors" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="schemeDistributors" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
