<%@ Page Language="C#" AutoEventWireup="true" Inherits="STKAndSale" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Stock And Sale</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="Date" />
        <asp:TextBox ID="txtDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtDt" Format="MM/dd/yyyy" />
        <asp:Label ID="Label2" runat="server" Text="State" />
        <asp:DropDownList ID="ddlState" runat="server" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" Enabled="false" OnClick="btnExcel_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="lblDistrictReport" runat="server" />
    </form>
</body>
</html>
