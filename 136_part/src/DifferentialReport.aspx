<%@ Page Language="C#" AutoEventWireup="false" Inherits="DifferentialReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Differential Report</title>
</head>
<body>
    <form id="Form1" runat="server">
        Category <asp:DropDownList ID="ddlCategory" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCategory_SelectedIndexChanged" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblState" runat="server" />
        <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        From Date <asp:TextBox ID="txtFromDate" runat="server" />
        To Date <asp:TextBox ID="txtToDate" runat="server" />
        <asp:RadioButtonList ID="rbtlDateOption" runat="server">
            <asp:ListItem Value="C" Selected="True">Change Date</asp:ListItem>
            <asp:ListItem Value="L">Link Date</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:HiddenField ID="HiddenField1" runat="server" OnValueChanged="HiddenField1_ValueChanged" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgDiffReport" />
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgDiffReport" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgDiffReport" />
        <asp:DataGrid ID="dgDiffReport" runat="server" />
    </form>
</body>
</html>
