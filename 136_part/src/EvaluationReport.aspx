<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvaluationReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Performance Evaluation Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblSalesman" runat="server" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:DropDownList ID="cmbFormat" runat="server">
            <asp:ListItem>HTML</asp:ListItem>
            <asp:ListItem>Excel</asp:ListItem>
            <asp:ListItem>CSV</asp:ListItem>
            <asp:ListItem>Text</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnExcel" runat="server" Text="Export" OnClick="btnExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReport" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReport" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReport" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReport" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
