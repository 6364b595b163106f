<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorOrder" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Order</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor" />
        <asp:DropDownList ID="ddlDistributorId" runat="server" />
        <asp:Label ID="lblFromDate" runat="server" Text="From Date" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender3" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnAddNeww" runat="server" Text="Add New" OnClick="btnAddNeww_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
    </form>
</body>
</html>
