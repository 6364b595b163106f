<%@ Page Language="C#" AutoEventWireup="true" Inherits="YTDAvailability" %>
<!DOCTYPE html>
<html>
<head>
    <title>YTD Availability</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblExec" runat="server" />
        <asp:DropDownList ID="ddlUser" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUser_SelectedIndexChanged" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="ddlBrand" runat="server" />
        <asp:Label ID="lblCustClass" runat="server" />
        <asp:DropDownList ID="ddlCustClass" runat="server" />
        <asp:CheckBox ID="chkPrvYear" runat="server" Text="Previous Year" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
