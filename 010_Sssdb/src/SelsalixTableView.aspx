<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelsalixTableView" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Table View</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlTable" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTable_SelectedIndexChanged" />
        <asp:ListBox ID="lstColumns" runat="server" SelectionMode="Multiple" />
        <table id="tblDynamic" runat="server"></table>
        <table>
            <tr id="trDate" runat="server">
                <td>From Date <asp:TextBox ID="txtFromDate" runat="server" /></td>
                <td>To Date <asp:TextBox ID="txtToDate" runat="server" /></td>
            </tr>
        </table>
        <div id="divButtons" runat="server">
            <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
            <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        </div>
        <asp:PlaceHolder ID="downloadLinksPlaceholder" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgSelsalixTableView" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgSelsalixTableView" runat="server" AllowPaging="true" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgSelsalixTableView" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgSelsalixTableView" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
