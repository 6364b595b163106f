<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelsalixMiniSalesmanTargetVsAchievementReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Salesman Target Vs Achievement Report</title>
</head>
<body>
    <form id="frmSalesmanTargetVsAchievement" runat="server">
        <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlCity" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCity_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlSalesman" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSalesman_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlCustomerClass" runat="server" />
        <asp:DropDownList ID="ddlFyear" runat="server" />
        <asp:DropDownList ID="ddlPeriod" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Button ID="btnExport" runat="server" Text="Excel" OnClick="btnExport_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblItemCategoryReport" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
