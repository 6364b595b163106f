<%@ Page Language="C#" AutoEventWireup="false" Inherits="CompanyMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Company Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        Name <asp:TextBox ID="txtName" runat="server" />
        Alias <asp:TextBox ID="txtAlias" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" Visible="false" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" Visible="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" Visible="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDistributors" />
        <asp:DataGrid ID="dgDistributors" runat="server" PagerStyle-Visible="false">
            <Columns>
                <asp:TemplateColumn>
                    <ItemTemplate><asp:LinkButton ID="lnkEdit" runat="server" Text="Edit" CommandArgument='<%# Eval("ID") %>' /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDistributors" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDistributors" />
    </form>
</body>
</html>
