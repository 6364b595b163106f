<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelrarenExceptionReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Selraren Exception Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblExecutive" runat="server" AssociatedControlID="ddlExecutive" />
        <asp:DropDownList ID="ddlExecutive" runat="server" />
        <asp:Label ID="lblFromDate" runat="server" Text="From Date" AssociatedControlID="txtFrmDate" />
        <asp:TextBox ID="txtFrmDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFrmDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date" AssociatedControlID="txtToDate" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="Label1" runat="server" Text="City" AssociatedControlID="ddlCity" />
        <asp:DropDownList ID="ddlCity" runat="server" />
        <asp:Label ID="Label2" runat="server" Text="Transaction Type" AssociatedControlID="ddlTransactionType" />
        <asp:DropDownList ID="ddlTransactionType" runat="server" />
        <asp:Label ID="Label3" runat="server" Text="Deviation" AssociatedControlID="ddlOperator" />
        <asp:DropDownList ID="ddlOperator" runat="server">
            <asp:ListItem Text="=" Value="=" />
            <asp:ListItem Text="&gt;" Value="&gt;" />
            <asp:ListItem Text="&gt;=" Value="&gt;=" />
            <asp:ListItem Text="&lt;" Value="&lt;" />
            <asp:ListItem Text="&lt;=" Value="&lt;=" />
        </asp:DropDownList>
        <asp:TextBox ID="txtDeviation" runat="server" />
        <asp:Button ID="Button1" runat="server" Text="View" OnClick="btnView_Click" />
        <asp:Button ID="Export" runat="server" Text="Export" Enabled="false" OnClick="Export_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:DataGrid ID="dgOrderBooked" runat="server" />
    </form>
</body>
</html>
