<%@ Page Language="C#" AutoEventWireup="true" Inherits="PurchaseOrderReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Purchase Order Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:ListBox ID="cboDistributor" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblProduct" runat="server" />
        <asp:ListBox ID="cboProduct" runat="server" SelectionMode="Multiple" />
        From Date: <asp:TextBox ID="cboFromDate" runat="server" />
        To Date: <asp:TextBox ID="cboToDate" runat="server" />
        Status: <asp:DropDownList ID="cboOrderStatus" runat="server">
            <asp:ListItem Value="0" Text="All" />
            <asp:ListItem Value="1" Text="Approved" />
            <asp:ListItem Value="2" Text="Pending" />
        </asp:DropDownList>
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnDownloadReport" runat="server" Text="Download" Visible="false" OnClick="btnDownload_Click" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdPurchaseOrderReport" OnCommand="dgLeftNav_Command1" />
        <asp:DataGrid ID="grdPurchaseOrderReport" runat="server" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdPurchaseOrderReport" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdPurchaseOrderReport" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
