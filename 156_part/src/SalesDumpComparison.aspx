<%@ Page Language="C#" AutoEventWireup="true" Inherits="SalesDumpComparison" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Sales Dump Comparison</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="ddlBrand" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblSalesman" runat="server" />
        <asp:DropDownList ID="ddlSalesman" runat="server" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClick="MyLnkButton_Click" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" Visible="false" OnClick="btnExcel_Click" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgReport" OnCommand="DataGridNavigator1_Command1" />
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgReport" OnCommand="DataGridNavigator2_Command1" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgReport" OnCommand="DataGridNavigator3_Command2" />
            <asp:DataGrid ID="dgReport" runat="server" AllowPaging="true" PageSize="50" PagerStyle-Visible="false" />
        </div>
    </form>
</body>
</html>
