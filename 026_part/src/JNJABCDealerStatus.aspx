<%@ Page Language="C#" AutoEventWireup="true" Inherits="JNJABCDealerStatus" %>
<!DOCTYPE html>
<html>
<head>
    <title>Month on month comp. ABC</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:DropDownList ID="ddlDivision" runat="server" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export" OnClick="btnExportExcel_Click" />
        <div id="report"><asp:Label ID="Label2" runat="server" /></div>
    </form>
</body>
</html>
