<%@ Page Language="C#" AutoEventWireup="true" Inherits="CurrentSalesStatus" %>
<!DOCTYPE html>
<html>
<head>
    <title>Current Sales Status</title>
    <script type="text/javascript">
        function clearLabel() { var l = document.getElementById('lblReport'); if (l) l.innerHTML = ''; }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblExecutive" runat="server" />
        <asp:DropDownList ID="ddlExecutive" runat="server" />
        Year <asp:DropDownList ID="ddlYear" runat="server" />
        Month <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:Button ID="btnGenrate" runat="server" Text="Generate" OnClick="btnGenrate_Click" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportToExcel_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
