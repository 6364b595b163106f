<%@ Page Language="C#" AutoEventWireup="false" Inherits="ClientMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Client Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        Client <asp:TextBox ID="txtName" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgUser" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgUser" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgUser" />
        <asp:DataGrid ID="dgUser" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Client">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkClient" runat="server" CommandArgument='<%# Eval("ClientId") %>' Text='<%# Eval("Client") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="InsertedDate" HeaderText="Inserted Date" />
            </Columns>
        </asp:DataGrid>
    </form>
</body>
</html>
