<%@ Page Language="C#" AutoEventWireup="false" Inherits="PrimarySale" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head><title>Primary Sale</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        Year <asp:TextBox ID="txtYear" runat="server" />
        <asp:Button ID="btGetTarget" runat="server" Text="Get Sale" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgDistributorTarget" />
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgDistributorTarget" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgDistributorTarget" />
        <asp:DataGrid ID="dgDistributorTarget" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:TemplateColumn>
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkSale" runat="server" Text="Sale" CommandName='<%# Eval("Name") %>' CommandArgument='<%# Eval("BrandId") %>' />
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
    </form>
</body>
</html>
