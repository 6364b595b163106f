<%@ Page Language="C#" AutoEventWireup="false" Inherits="SalesmanTarget" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Salesman Target</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblSalsman" runat="server" />
        <asp:DropDownList ID="ddlSalesMan" runat="server" AutoPostBack="true" />
        Year : <asp:DropDownList ID="ddlYear" runat="server" AutoPostBack="true" />
        Target Type : <asp:DropDownList ID="ddlType" runat="server">
            <asp:ListItem Value="2">SNOP</asp:ListItem>
            <asp:ListItem Value="3">AOP</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btGetTarget" runat="server" Text="Get Target" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgSalesmanTarget" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgSalesmanTarget" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgSalesmanTarget" />
        <asp:DataGrid ID="dgSalesmanTarget" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:TemplateColumn>
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkTarget" runat="server" Text="Target" CommandName='<%# Eval("Name") %>' CommandArgument='<%# Eval("BrandId") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Name" HeaderText="Name" />
                <asp:BoundColumn DataField="Month01" />
                <asp:BoundColumn DataField="Month02" />
                <asp:BoundColumn DataField="Month03" />
                <asp:BoundColumn DataField="Month04" />
                <asp:BoundColumn DataField="Month05" />
                <asp:BoundColumn DataField="Month06" />
                <asp:BoundColumn DataField="Month07" />
                <asp:BoundColumn DataField="Month08" />
                <asp:BoundColumn DataField="Month09" />
                <asp:BoundColumn DataField="Month10" />
                <asp:BoundColumn DataField="Month11" />
                <asp:BoundColumn DataField="Month12" />
                <asp:BoundColumn DataField="Total" HeaderText="Total" />
            </Columns>
        </asp:DataGrid>
        <asp:GridView ID="grdTotal" runat="server" />
    </form>
</body>
</html>
