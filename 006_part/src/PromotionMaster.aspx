<%@ Page Language="C#" AutoEventWireup="true" Inherits="PromotionMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Promotion Master</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblICode" runat="server" />
        <asp:TextBox ID="txtCode" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgItemLink" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgItemLink" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="15" PagerStyle-Visible="false">
            <Columns>
                <asp:BoundColumn DataField="ID" Visible="false" />
                <asp:BoundColumn DataField="distributorid" Visible="false" />
                <asp:BoundColumn DataField="distributor" />
                <asp:TemplateColumn><ItemTemplate><a href="#" onclick="window.open('<%# "ProductPromotionDetails.aspx?ID=" + HttpUtility.UrlEncode(Eval("code").ToString()) + "&Distributor=" + HttpUtility.UrlEncode(Eval("distributor").ToString()) %>','ProductPromotionDetails','width=900,height=600,scrollbars=yes');return false;"><%# Eval("code") %></a></ItemTemplate></asp:TemplateColumn>
                <asp:BoundColumn DataField="name" />
                <asp:BoundColumn DataField="fromdate" HeaderText="From Date" />
                <asp:BoundColumn DataField="ToDate" HeaderText="To Date" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgItemLink" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgItemLink" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
