<%@ Page Language="C#" AutoEventWireup="true" Inherits="PocketwiseTSEwiseGrowth" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Pocketwise TSEwise Growth</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblSalesman" runat="server" />
        <asp:DropDownList ID="ddlSalesman" runat="server" />
        Year <asp:DropDownList ID="ddlYear" runat="server" />
        Month <asp:DropDownList ID="ddlMonth" runat="server">
            <asp:ListItem Value="4">April</asp:ListItem>
            <asp:ListItem Value="5">May</asp:ListItem>
            <asp:ListItem Value="6">June</asp:ListItem>
            <asp:ListItem Value="7">July</asp:ListItem>
            <asp:ListItem Value="8">August</asp:ListItem>
            <asp:ListItem Value="9">September</asp:ListItem>
            <asp:ListItem Value="10">October</asp:ListItem>
            <asp:ListItem Value="11">November</asp:ListItem>
            <asp:ListItem Value="12">December</asp:ListItem>
            <asp:ListItem Value="1">January</asp:ListItem>
            <asp:ListItem Value="2">February</asp:ListItem>
            <asp:ListItem Value="3">March</asp:ListItem>
        </asp:DropDownList>
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClick="MyLnkButton_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:GridView ID="gvReportGrid" runat="server" />
    </form>
</body>
</html>
