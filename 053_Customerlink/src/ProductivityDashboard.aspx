<%@ Page Language="C#" AutoEventWireup="true" Inherits="ProductivityDashboard" %>
<!DOCTYPE html>
<html>
<head runat="server" id="Head1">
    <title>Productivity Dashboard</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblDate" runat="server" Text="Month" />
        <asp:DropDownList ID="ddlMonth" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlMonth_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlYear" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlYear_SelectedIndexChanged" />
        <asp:Label ID="lblOutletType" runat="server" Text="Outlet Type" /> <asp:DropDownList ID="ddlOutletType" runat="server" />
        <asp:Label ID="lblContracted" runat="server" Text="Contracted" /> <asp:CheckBox ID="chkContract" runat="server" />
        <asp:Label ID="lblCDOS" runat="server" Text="CDOS" /> <asp:DropDownList ID="ddlCDOS" runat="server" />
        <asp:Label ID="lblOnOff" runat="server" Text="ON/OFF" /> <asp:DropDownList ID="ddlOnOff" runat="server" />
        <asp:Button ID="btnSchemeDist" runat="server" Text="Generate" OnClick="btnSchemeDist_Click" />
        <asp:Button ID="ExportToExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="ExportToExcel_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
