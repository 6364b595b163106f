<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrandLaunching" %>
<!DOCTYPE html>
<html>
<head>
    <title>New Brand Launching</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="ddlBrand" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBrand_SelectedIndexChanged" />
        <div id="DIV1" runat="server">
            <asp:CheckBoxList ID="chkLstItems" runat="server" OnSelectedIndexChanged="chkLstItems_SelectedIndexChanged" />
        </div>
        From Date <asp:TextBox ID="lblFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="lblFromDt" Format="dd-MMM-yyyy" />
        To Date <asp:TextBox ID="lblToDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="lblToDt" Format="dd-MMM-yyyy" />
        Months For Analysis <asp:TextBox ID="txtNoOfMonths" runat="server" />
        <asp:ListBox ID="lstGroup" runat="server" />
        <asp:Button ID="btnAddRows" runat="server" Text="Add" OnClick="btnAddRows_Click" />
        <asp:ListBox ID="lstRows" runat="server" OnSelectedIndexChanged="lstRows_SelectedIndexChanged" />
        <asp:Button ID="btnRemoveRow" runat="server" Text="Remove" OnClick="btnRemoveRow_Click" />
        <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
        <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
        <asp:Button ID="btnOrderBy" runat="server" Text="Order By" OnClick="btnOrderBy_Click" />
        <asp:ListBox ID="lstOrderBy" runat="server" AutoPostBack="true" OnSelectedIndexChanged="lstOrderBy_SelectedIndexChanged" />
        <asp:Button ID="btnRemoveOrderBy" runat="server" Text="Remove" OnClick="btnRemoveOrderBy_Click" />
        <asp:Button ID="btnOrderUp" runat="server" Text="Up" OnClick="btnOrderUp_Click" />
        <asp:Button ID="btnOrderDown" runat="server" Text="Down" OnClick="btnOrderDown_Click" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add To Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
