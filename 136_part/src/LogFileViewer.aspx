<%@ Page Language="C#" AutoEventWireup="true" Inherits="LogFileViewer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Log File Viewer</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblName" runat="server" Text="Log File Name" />
        <asp:DropDownList ID="ddlLogFileName" runat="server">
            <asp:ListItem Value="0">--Select--</asp:ListItem>
            <asp:ListItem Value="3">QueryExecuterLog</asp:ListItem>
            <asp:ListItem Value="4">reportsAndMailLog</asp:ListItem>
        </asp:DropDownList>
        <asp:Label ID="lblDate" runat="server" Text="Date" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblSearch" runat="server" Text="Search" />
        <asp:TextBox ID="txtSearch" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:GridView ID="GrdLog" runat="server" />
    </form>
</body>
</html>
