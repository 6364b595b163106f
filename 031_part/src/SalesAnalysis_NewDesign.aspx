<%@ Page Language="C#" AutoEventWireup="true" Inherits="SalesAnalysis_NewDesign" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Sales Analysis</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblPanelHeader" runat="server" />
        <div id="inner" runat="server">
            <asp:Panel ID="panelButton" runat="server" />
        </div>
        From: <asp:TextBox ID="txtFromDay" runat="server" /><asp:TextBox ID="txtFromMonth" runat="server" /><asp:TextBox ID="txtFromYear" runat="server" />
        To: <asp:TextBox ID="txtToDay" runat="server" /><asp:TextBox ID="txtToMonth" runat="server" /><asp:TextBox ID="txtToYear" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" Enabled="false" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExcel" runat="server" OnClick="btnExcel_Click" />
        <asp:Label ID="lblReportTitle" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReportGrid" runat="server" AllowPaging="true" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportGrid" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
