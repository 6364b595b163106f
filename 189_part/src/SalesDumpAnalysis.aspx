<%@ Page Language="C#" AutoEventWireup="true" Inherits="SalesDumpAnalysis" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Sales Dump Analysis</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:MultiView ID="mvSales" runat="server" ActiveViewIndex="0">
            <asp:View ID="vwCriteria" runat="server">
                Last refreshed on: <asp:TextBox ID="txtReportDate" runat="server" Enabled="false" />
                Distributors:
                <asp:DropDownList ID="ddlActive" runat="server">
                    <asp:ListItem Value="2" Text="All" />
                    <asp:ListItem Value="1" Text="Active" />
                    <asp:ListItem Value="0" Text="Closed" />
                </asp:DropDownList>
                <asp:ListBox ID="lstGroup" runat="server" />
                <asp:Button ID="btnAddRows" runat="server" Text="Add Row" OnClick="btnAddRows_Click" />
                <asp:ListBox ID="lstRows" runat="server" />
                <asp:Button ID="btnRemoveRow" runat="server" Text="Remove Row" OnClick="btnRemoveRow_Click" />
                <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
                <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
                <asp:ListBox ID="lstColumnGroup" runat="server" />
                <asp:Button ID="btnAddCol" runat="server" Text="Add Column" OnClick="btnAddCol_Click" />
                <asp:ListBox ID="lstColumns" runat="server" />
                <asp:Button ID="btnRemoveCol" runat="server" Text="Remove Column" OnClick="btnRemoveCol_Click" />
                <asp:Button ID="btnColUp" runat="server" Text="Up" OnClick="btnColUp_Click" />
                <asp:Button ID="btnColDown" runat="server" Text="Down" OnClick="btnColDown_Click" />
                <asp:DropDownList ID="ddlCriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCriteria_SelectedIndexChanged" />
                <asp:DropDownList ID="ddlValue" runat="server" />
                <asp:TextBox ID="txtAreaName" runat="server" />
                <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
                <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area Tree" />
                <asp:Button ID="btnAddCriteria" runat="server" Text="Add Criteria" OnClick="btnAddCriteria_Click" />
                <asp:ListBox ID="lstCriteria" runat="server" />
                <asp:Button ID="btnRemoveCriteria" runat="server" Text="Remove Criteria" OnClick="btnRemoveCriteria_Click" />
                Reporting UOM: <asp:DropDownList ID="ddlValueQty" runat="server" />
                <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
            </asp:View>
            <asp:View ID="vwReport" runat="server">
                <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
                <asp:Label ID="lblReportTitle" runat="server" Text="Sales Dump Analysis" />
                <asp:Label ID="lblControl" runat="server" />
                <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add to Favourites" OnClick="lnkBtnFavoutrite_Click" />
                <asp:DropDownList ID="cmbFormat" runat="server">
                    <asp:ListItem>HTML</asp:ListItem>
                    <asp:ListItem>Excel</asp:ListItem>
                    <asp:ListItem>CSV</asp:ListItem>
                    <asp:ListItem>Text</asp:ListItem>
                </asp:DropDownList>
                <asp:Button ID="btnExcel" runat="server" Text="Export" OnClick="btnExcel_Click" />
                <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReport" OnCommand="dgLeftNav_Command" />
                <asp:DataGrid ID="dgReport" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
                <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReport" OnCommand="dgCenterNav_Command" />
                <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReport" OnCommand="dgRightNav_Command" />
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
