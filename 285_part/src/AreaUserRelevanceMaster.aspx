<%@ Page Language="C#" AutoEventWireup="false" Inherits="AreaUserRelevanceMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Area User Relevance</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblRegion" runat="server" />
        <asp:DropDownList ID="ddlRegion" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlRegion_SelectedIndexChanged" />
        <asp:Label ID="lblState" runat="server" />
        <asp:DropDownList ID="ddlState" runat="server" />
        Name <asp:TextBox ID="txtuser" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnCancle" runat="server" Text="Reset" OnClick="btnCancle_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" />
        <asp:Button ID="btnExport" runat="server" Text="Export To Excel" Visible="false" OnClick="btnExport_Click" />
        <asp:Label ID="lblerr" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdControl" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="grdControl" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false" OnItemCommand="grdControl_ItemCommand">
            <Columns>
                <asp:TemplateColumn HeaderText="Name">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkName" runat="server" CommandArgument='<%# Eval("ID") %>' Text='<%# Eval("SalesRepName") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Region" HeaderText="Region" />
                <asp:BoundColumn DataField="State" HeaderText="State" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdControl" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdControl" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
