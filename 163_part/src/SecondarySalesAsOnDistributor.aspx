<%@ Page Language="C#" AutoEventWireup="true" Inherits="SecondarySalesAsOnDistributor" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Secondary Sales As On Distributor</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="Label2" runat="server" Text="As On" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
