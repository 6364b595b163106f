<%@ Page Language="C#" AutoEventWireup="false" Inherits="DistributorMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head><title>Distributor Master</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblBranch" runat="server" /> <asp:DropDownList ID="ddlBranch" runat="server" />
        <asp:Label ID="lblDistributorGroup" runat="server" /> <asp:DropDownList ID="ddlDistributorGroup" runat="server" />
        Area <asp:TextBox ID="txtAreaName" runat="server" /> <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Select Area" OnClick="MyLnkButton_Click" />
        Name <asp:TextBox ID="txtName" runat="server" />
        Alias <asp:TextBox ID="txtAlias" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Visible="false" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Visible="false" Enabled="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDistributors" />
        <asp:DataGrid ID="dgDistributors" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Name">
                    <ItemTemplate><asp:LinkButton ID="lnkName" runat="server" CommandArgument='<%# DataBinder.Eval(Container.DataItem, "Id") %>' Text='<%# DataBinder.Eval(Container.DataItem, "NAME") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Alias" HeaderText="Alias" />
                <asp:BoundColumn DataField="ERPCode" HeaderText="ERP Code" />
                <asp:BoundColumn DataField="ContactPerson" HeaderText="Contact Person" />
                <asp:BoundColumn DataField="Telephone" HeaderText="Telephone" />
                <asp:BoundColumn DataField="EmailId" HeaderText="Email" />
                <asp:BoundColumn DataField="Address" HeaderText="Address" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDistributors" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDistributors" />
    </form>
</body>
</html>
