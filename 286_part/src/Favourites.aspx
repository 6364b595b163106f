<%@ Page Language="C#" AutoEventWireup="true" Inherits="Favourites" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server" id="Head1">
    <title>Favourite Reports</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="Label1" runat="server" Text="Report Title" /> <asp:TextBox ID="txtName" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" OnClick="btnSelectedRecord_Click" />
        <asp:Button ID="btnCallSalesAnalysis" runat="server" Text="Sales Analysis" style="display:none" OnClick="btnCallSalesAnalysis_Click" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" OnClick="Export_Click" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" OnClick="Text_Click" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdFavourite" OnCommand="dgLeftNav_Command" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdFavourite" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdFavourite" OnCommand="dgRightNav_Command" />
        <asp:DataGrid ID="grdFavourite" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Report Title">
                    <ItemTemplate>
                        <a href="javascript:void(window.open('EditFavorites.aspx?Id=<%# Eval("Id") %>','EditFavorites','status=no,scrollbars=1,width=700,height=600'))"><%# Server.HtmlEncode(Eval("ReportTitle").ToString()) %></a>
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Criteria" HeaderText="Criteria" />
                <asp:BoundColumn DataField="Frequency" HeaderText="Frequency" />
            </Columns>
        </asp:DataGrid>
    </form>
</body>
</html>
