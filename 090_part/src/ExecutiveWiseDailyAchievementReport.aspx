<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExecutiveWiseDailyAchievementReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Executive Wise Daily Achievement Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblUsers" runat="server" />
        <asp:DropDownList ID="ddlExecutive" runat="server" />
        UOM <asp:DropDownList ID="ddlUOM" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
