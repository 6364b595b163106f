<%@ Page Language="C#" AutoEventWireup="true" Inherits="TSMSummary" %>
<!DOCTYPE html>
<html>
<head>
    <title>TSM Summary</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlMonth" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlMonth_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlYear" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlYear_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlTSM" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTSM_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlItemSize" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlItemSize_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlBrand" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBrand_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlOutletType" runat="server" />
        <asp:DropDownList ID="ddlOnOff" runat="server" />
        <asp:DropDownList ID="ddlCDOS" runat="server" />
        <asp:CheckBox ID="chkContract" runat="server" Text="Contract" />
        <asp:DropDownList ID="ddlPromotion" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportToExcel_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
