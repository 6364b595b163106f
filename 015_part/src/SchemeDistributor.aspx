<%@ Page Language="C#" AutoEventWireup="true" Inherits="SchemeDistributor" %>
<!DOCTYPE html>
<html>
<head>
    <title>Scheme Distributor</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlSchemeArea" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSchemeArea_SelectedIndexChanged" />
        <asp:CheckBox ID="chkPScheme" runat="server" Text="Parent Scheme" AutoPostBack="true" OnCheckedChanged="chkPScheme_CheckedChanged" />
        <asp:DropDownList ID="ddlSchemeDist" runat="server" />
        <asp:CheckBox ID="chkSubScheme" runat="server" Text="Sub Scheme" />
        <asp:CheckBox ID="chkConsole" runat="server" Text="Consolidated" />
        <asp:CheckBox ID="chkMonthWise" runat="server" Text="Month Wise" />
        <asp:Button ID="btnSchemeDist" runat="server" Text="Show" OnClick="btnSchemeDist_Click" />
        <asp:Button ID="ExportToExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="ExportToExcel_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
