<%@ Page Language="C#" AutoEventWireup="false" Inherits="OrderDispatched" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Order Dispatched</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistillery" runat="server" Text="Distillery" />
        <asp:DropDownList ID="ddlDistillery" runat="server" />
        <asp:Label ID="lblDate" runat="server" Text="Date" />
        <asp:TextBox ID="txtDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="Label1" runat="server" Text="Distributor" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblRemarks" runat="server" Text="Remarks" />
        <asp:TextBox ID="txtRemarks" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgOrder" />
        <asp:DataGrid ID="dgOrder" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false" OnItemCommand="dgOrder_ItemCommand">
            <Columns>
                <asp:TemplateColumn>
                    <ItemTemplate><asp:CheckBox ID="ChkOrder" runat="server" /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Id">
                    <ItemTemplate><asp:LinkButton ID="lnkOrder" runat="server" Text='<%# Eval("id") %>' CommandArgument='<%# Eval("id") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="distillery" HeaderText="Distillery" />
                <asp:BoundColumn DataField="distributor" HeaderText="Distributor" />
                <asp:BoundColumn DataField="date" HeaderText="Date" />
                <asp:BoundColumn DataField="remarks" HeaderText="Remarks" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgOrder" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgOrder" />
    </form>
</body>
</html>
