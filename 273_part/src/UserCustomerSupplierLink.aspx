<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmUserCustomerSupplierLink" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>User Customer Supplier Link</title>
</head>
<body>
    <form id="Form1" runat="server">
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdCustArea" />
        <asp:DataGrid ID="grdCustArea" runat="server" AutoGenerateColumns="false" AllowPaging="true" PagerStyle-Visible="false" DataKeyField="UserID">
            <Columns>
                <asp:BoundColumn DataField="UserName" HeaderText="Customer" />
                <asp:BoundColumn DataField="DivisionName" HeaderText="Division" />
                <asp:BoundColumn DataField="GroupId" HeaderText="Group" />
                <asp:TemplateColumn HeaderText="Division Id">
                    <ItemTemplate>
                        <asp:Label ID="lblCustomerDivId" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "DivisionId") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="New User">
                    <ItemTemplate>
                        <asp:DropDownList ID="ddlNewUser" runat="server" />
                    </ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdCustArea" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdCustArea" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" />
    </form>
</body>
</html>
