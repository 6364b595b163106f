<%@ Page Language="C#" AutoEventWireup="true" Inherits="FocusBrandReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Focus Brand Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblRecentCriteria" runat="server" />
        Area <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        From <asp:TextBox ID="txtFromDate" runat="server" />
        To <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExcel_Click" />
        <asp:GridView ID="gvFocusBrands" runat="server" />
    </form>
</body>
</html>
