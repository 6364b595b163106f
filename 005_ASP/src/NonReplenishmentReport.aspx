<%@ Page Language="C#" AutoEventWireup="true" Inherits="NonReplenishmentReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Non Replenishment Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderFromDate" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderToDate" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:DropDownList ID="ddlExecutive" runat="server" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:RadioButtonList ID="rbnOutlet" runat="server">
            <asp:ListItem Value="All" Selected="True">All Outlets</asp:ListItem>
            <asp:ListItem Value="Previous">Billed Before</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:ImageButton ID="btnExport" runat="server" AlternateText="Export" OnClick="btnExport_Click" />
        <asp:HiddenField ID="NonRepReportId" runat="server" Value="tblNonReplenishment" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
