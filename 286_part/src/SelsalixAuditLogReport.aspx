<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelsalixAuditLogReport" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Selsalix Audit Log Report</title>
</head>
<body>
    <form id="form1" runat="server">
        From Date <asp:TextBox ID="txtFromDate" runat="server" />
        To Date <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Label ID="lblSalesman" runat="server" />
        <asp:DropDownList ID="ddlSalesman" runat="server" />
        Module <asp:DropDownList ID="ddlModules" runat="server" />
        Action
        <asp:DropDownList ID="ddlAction" runat="server">
            <asp:ListItem Value="">Select Action</asp:ListItem>
            <asp:ListItem Value="Insert">Insert</asp:ListItem>
            <asp:ListItem Value="Update">Update</asp:ListItem>
            <asp:ListItem Value="Delete">Delete</asp:ListItem>
        </asp:DropDownList>
        Report As
        <asp:RadioButtonList ID="rblReportAs" runat="server">
            <asp:ListItem Value="D" Selected="True">Detail</asp:ListItem>
            <asp:ListItem Value="S">Summary</asp:ListItem>
        </asp:RadioButtonList>
        Search By Keyword <asp:TextBox ID="txtSearchByKeyword" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:DropDownList ID="cmbFormat" runat="server">
            <asp:ListItem>HTML</asp:ListItem>
            <asp:ListItem>Excel</asp:ListItem>
            <asp:ListItem>CSV</asp:ListItem>
            <asp:ListItem>Text</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnExcel" runat="server" Text="Export" Enabled="false" OnClick="btnExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
