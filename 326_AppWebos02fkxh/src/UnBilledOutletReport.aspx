<%@ Page Language="C#" AutoEventWireup="true" Inherits="UnBilledOutletReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>UnBilled Outlet Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblRecentCriteria" runat="server" />
        Month <asp:DropDownList ID="ddlMonth" runat="server" />
        Year <asp:DropDownList ID="ddlYear" runat="server" />
        Granularity <asp:DropDownList ID="ddlGranularity" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlGranularity_SelectedIndexChanged">
            <asp:ListItem>Select</asp:ListItem>
            <asp:ListItem>Brand</asp:ListItem>
            <asp:ListItem>Item</asp:ListItem>
        </asp:DropDownList>
        <asp:CheckBoxList ID="chkSelection" runat="server" />
        <asp:Button ID="btnGenrate" runat="server" Text="Generate" OnClick="btnGenrate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnAddToFavt" runat="server" Text="Add To Favourite" Enabled="false" OnClick="btnAddToFavt_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:GridView ID="dgReportGrid" runat="server" />
    </form>
</body>
</html>
