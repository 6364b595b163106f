<%@ Page Language="C#" AutoEventWireup="false" Inherits="DistilleryMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distillery Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        Name <asp:TextBox ID="txtName" runat="server" />
        Alias <asp:TextBox ID="txtAlias" runat="server" />
        Area <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClick="MyLnkButton_Click" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Visible="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDistillery" />
        <asp:DataGrid ID="dgDistillery" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:BoundColumn HeaderText="Name" DataField="Name" />
                <asp:BoundColumn HeaderText="Contact Person" DataField="ContactPerson" />
                <asp:BoundColumn HeaderText="Alias" DataField="Alias" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDistillery" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDistillery" />
    </form>
</body>
</html>
