<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelsalixAuditLog" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Selsalix Audit Log</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="lblSalesman" runat="server" />
        <asp:DropDownList ID="ddlSalesman" runat="server" OnSelectedIndexChanged="ddlSalesman_SelectedIndexChanged" />
        <asp:Label ID="lblOperation" runat="server" Text="Operation" />
        <asp:DropDownList ID="ddlActivity" runat="server" OnSelectedIndexChanged="ddlActivity_SelectedIndexChanged">
            <asp:ListItem Value="">All</asp:ListItem>
            <asp:ListItem>Insert</asp:ListItem>
            <asp:ListItem>Update</asp:ListItem>
            <asp:ListItem>Delete</asp:ListItem>
        </asp:DropDownList>
        <asp:Label ID="lblDate" runat="server" Text="From Date :" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date :" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblActivityVia" runat="server" Text="Operation Via" />
        <asp:DropDownList ID="ddlActivityVia" runat="server" OnSelectedIndexChanged="ddlActivityVia_SelectedIndexChanged">
            <asp:ListItem Value="">All</asp:ListItem>
            <asp:ListItem Value="Web">Web</asp:ListItem>
            <asp:ListItem Value="Portal">Portal</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btNewSearch" runat="server" Text="New Search" OnClick="btNewSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:DropDownList ID="cmbFormat" runat="server">
            <asp:ListItem>HTML</asp:ListItem>
            <asp:ListItem>Excel</asp:ListItem>
            <asp:ListItem>CSV</asp:ListItem>
            <asp:ListItem>Text</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnExcel" runat="server" Text="Export" OnClick="btnExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <div id="Div_dgReport" runat="server">
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReport" OnCommand="dgLeftNav_Command" />
            <asp:DataGrid ID="dgReport" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReport" OnCommand="dgCenterNav_Command" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReport" OnCommand="dgRightNav_Command" />
        </div>
        <div id="Div_NewFormat" runat="server">
            <asp:Label ID="lbl_newFormat" runat="server" />
        </div>
    </form>
</body>
</html>
