<%@ Page Language="C#" AutoEventWireup="true" Inherits="DailySalesUpdateReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Daily Sales Update Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:ImageButton ID="btnExport" runat="server" AlternateText="Excel" OnClick="btnExport_Click" />
        <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add to Favourite" Visible="false" OnClick="lnkBtnFavoutrite_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblTable" runat="server" />
    </form>
</body>
</html>
