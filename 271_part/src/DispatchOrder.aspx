<%@ Page Language="C#" AutoEventWireup="true" Inherits="DispatchOrder" %>
<!DOCTYPE html>
<html>
<head>
    <title>Dispatch Order</title>
    <script type="text/javascript">
        function popup(url) { window.open(url, '_blank', 'status=no,width=800,height=500,scrollbars=yes'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        Outlet :
        <asp:ListBox ID="lstOutlet" runat="server" SelectionMode="Multiple" />
        From :
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderFrom" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        To :
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderTo" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:CheckBox ID="NewOrderId" runat="server" Text="New Orders" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="NoRecord" runat="server" />
        <asp:GridView ID="gvOrderDetails" runat="server" AllowPaging="true" PageSize="20" OnPageIndexChanging="gvOrderDetails_PageIndexChanging" OnRowDataBound="gvOrderDetails_RowDataBound" />
    </form>
</body>
</html>
