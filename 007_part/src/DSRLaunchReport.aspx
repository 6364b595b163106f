<%@ Page Language="C#" AutoEventWireup="false" Inherits="DSRLaunchReport" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>DSR Launch Report</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="lblFromDt" runat="server" Text="From Date :" />
        <asp:TextBox ID="txtFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDt" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblToDt" runat="server" Text="To Date :" />
        <asp:TextBox ID="txtToDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDt" Format="dd-MMM-yyyy" />
        <asp:CheckBoxList ID="chkTSM" runat="server" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="ddlBrand" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="Export" runat="server" Text="Export" Visible="false" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
