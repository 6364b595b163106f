<%@ Page Language="C#" AutoEventWireup="false" Inherits="Report1" %>
<!DOCTYPE html>
<html>
<head>
    <title>Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDate" runat="server" Text="Date" />
        <asp:TextBox ID="txtDate" runat="server" />
        <asp:HyperLink ID="linkFromDate" runat="server" Text="Calendar" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblDistillery" runat="server" Text="Distillery" />
        <asp:DropDownList ID="ddlDistillery" runat="server" />
        <asp:Label ID="lblMonth" runat="server" Text="Month" />
        <asp:TextBox ID="txtMonth" runat="server" />
        <asp:Label ID="lblYear" runat="server" Text="Year" />
        <asp:TextBox ID="txtYear" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" />
        <asp:Button ID="btnText" runat="server" Text="Text" />
        <asp:DataGrid ID="dgReport" runat="server" />
    </form>
</body>
</html>
