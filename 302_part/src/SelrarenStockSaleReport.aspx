<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelrarenStockSaleReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Stock Sale Report</title>
</head>
<body>
    <form id="form1" runat="server">
        From <asp:TextBox ID="txtFromDate" runat="server" />
        To <asp:TextBox ID="txtToDate" runat="server" />
        <asp:DropDownList ID="ddlRegion" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlRegion_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlTM" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTM_SelectedIndexChanged" />
        <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        <asp:CheckBoxList ID="chkLstColumns" runat="server" />
        <asp:CheckBox ID="chkSummary" runat="server" Text="Summary" AutoPostBack="true" OnCheckedChanged="chkSummary_CheckedChanged" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export" OnClick="btnExportToExcel_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblTable" runat="server" />
    </form>
</body>
</html>
