<%@ Page Language="C#" AutoEventWireup="false" Inherits="ReportAchievement" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Report Achievement</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblYear" runat="server" Text="Year :" />
        <asp:TextBox ID="txtYear" runat="server" />
        <asp:Label ID="lblMonth" runat="server" Text="Month :" />
        <asp:TextBox ID="txtMonth" runat="server" />
        <asp:LinkButton ID="Plan" runat="server" Text="Plan" />
        <asp:LinkButton ID="Achievement" runat="server" Text="Achievement" />
        <asp:LinkButton ID="PerAchievement" runat="server" Text="% Achievement" />
        <asp:LinkButton ID="LastYear" runat="server" Text="Last Year" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" />
        <asp:Button ID="btnText" runat="server" Text="Text" />
        <asp:DataGrid ID="dgReport" runat="server" />
    </form>
</body>
</html>
