<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmAreaDeleteLinks" %>
<!DOCTYPE html>
<html>
<head>
    <title>Area Delete Links</title>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>Customers</h3>
        <asp:DataGrid ID="grdCustArea" runat="server" AutoGenerateColumns="false" DataKeyField="CustomerID">
            <Columns>
                <asp:BoundColumn DataField="Name" HeaderText="Customer" />
                <asp:BoundColumn DataField="AREANAME" HeaderText="Area" />
                <asp:TemplateColumn HeaderText="New Area">
                    <ItemTemplate>
                        <asp:DropDownList ID="ddlArea" runat="server" />
                    </ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <h3>Suppliers</h3>
        <asp:DataGrid ID="grdSuppArea" runat="server" AutoGenerateColumns="false" DataKeyField="SupplierID">
            <Columns>
                <asp:BoundColumn DataField="Name" HeaderText="Supplier" />
                <asp:BoundColumn DataField="AREANAME" HeaderText="Area" />
                <asp:TemplateColumn HeaderText="New Area">
                    <ItemTemplate>
                        <asp:DropDownList ID="ddlArea1" runat="server" />
                    </ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <h3>Distributors</h3>
        <asp:DataGrid ID="grdDistArea" runat="server" AutoGenerateColumns="false" DataKeyField="DistributorID">
            <Columns>
                <asp:BoundColumn DataField="Name" HeaderText="Distributor" />
                <asp:BoundColumn DataField="AREANAME" HeaderText="Area" />
                <asp:TemplateColumn HeaderText="New Area">
                    <ItemTemplate>
                        <asp:DropDownList ID="ddlArea2" runat="server" />
                    </ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" />
    </form>
</body>
</html>
