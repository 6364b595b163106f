<%@ Page Language="C#" AutoEventWireup="false" Inherits="ReportDist" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Dispatch Pending</title>
</head>
<body>
    <form id="form1" runat="server">
        Distributor <asp:DropDownList ID="ddlDistributor" runat="server" />
        Received Date <asp:TextBox ID="txtRecvDate" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" />
        <div id="DistPending" runat="server"></div>
    </form>
</body>
</html>
