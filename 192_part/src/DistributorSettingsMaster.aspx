<%@ Page Language="C#" AutoEventWireup="false" Inherits="DistributorSettingsMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Settings Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblBranch" runat="server" />
        <asp:DropDownList ID="ddlBranch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBranch_SelectedIndexChanged" />
        <asp:Label ID="lblName" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        Module Type <asp:DropDownList ID="ddlEntryModuleType" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Visible="false" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Visible="false" Enabled="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDistributors" />
        <asp:DataGrid ID="dgDistributors" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Distributor">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkDistributor" runat="server" CommandArgument='<%# Eval("id") %>' Text='<%# Eval("Distributor") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="IsDifferentialImport" HeaderText="Differential Import" />
                <asp:BoundColumn DataField="DiffCutOffDate" HeaderText="Cut Off Date" DataFormatString="{0:dd-MMM-yyyy}" />
                <asp:BoundColumn DataField="DateFormat" HeaderText="Date Format" />
                <asp:BoundColumn DataField="FileSequence" HeaderText="File Sequence" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDistributors" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDistributors" />
    </form>
</body>
</html>
