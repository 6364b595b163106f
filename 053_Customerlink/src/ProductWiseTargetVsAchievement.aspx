<%@ Page Language="C#" AutoEventWireup="true" Inherits="ProductWiseTargetVsAchievement" %>
<!DOCTYPE html>
<html>
<head runat="server" id="Head1">
    <title>Product Wise Target Vs Achievement</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="Label2" runat="server" Text="Stockiest" /> <asp:DropDownList ID="cmbDistributor" runat="server" />
        <asp:Label ID="Label3" runat="server" Text="Salesman" /> <asp:DropDownList ID="ddlSalesMan" runat="server" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClick="MyLnkButton_Click" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:Label ID="lblFrom" runat="server" Text="From" /> <asp:TextBox ID="lblFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="lblFromDt" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblTo" runat="server" Text="To" /> <asp:TextBox ID="lblToDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="lblToDt" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add To Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
