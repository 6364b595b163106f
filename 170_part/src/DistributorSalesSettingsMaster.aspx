<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorSalesSettingsMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Sales Settings Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblName" runat="server" /> <asp:TextBox ID="txtName" runat="server" />
        Module Type <asp:DropDownList ID="ddlEntryModuleType" runat="server" />
        File Type <asp:DropDownList ID="ddlFileType" runat="server" />
        Period <asp:DropDownList ID="ddlPeriod" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" OnClick="btnSelectedRecord_Click" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" Visible="false" OnClick="Export_Click" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" Visible="false" OnClick="Text_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDistributors" />
        <asp:DataGrid ID="dgDistributors" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false" OnItemCommand="dgDistributors_ItemCommand">
            <Columns>
                <asp:TemplateColumn HeaderText="Distributor">
                    <ItemTemplate><asp:LinkButton ID="lnkDistributor" runat="server" Text='<%# Eval("Distributor") %>' CommandArgument='<%# Eval("id") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn HeaderText="Module Type" DataField="ModuleType" />
                <asp:BoundColumn HeaderText="File Type" DataField="FileType" />
                <asp:BoundColumn HeaderText="Period" DataField="Period" />
                <asp:BoundColumn HeaderText="Quantity Type" DataField="QtyType" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDistributors" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDistributors" />
    </form>
</body>
</html>
