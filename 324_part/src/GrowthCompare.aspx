<%@ Page Language="C#" AutoEventWireup="true" Inherits="GrowthCompare" %>
<!DOCTYPE html>
<html>
<head>
    <title>Growth Compare</title>
</head>
<body>
    <form id="form1" runat="server">
        Quarter <asp:DropDownList ID="ddlQuarter" runat="server" OnSelectedIndexChanged="ddlQuarter_SelectedIndexChanged" />
        Party <asp:DropDownList ID="ddlParty" runat="server" />
        Item <asp:DropDownList ID="ddlItem" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExit" runat="server" Text="Exit" OnClick="btnExit_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:GridView ID="gridComparision" runat="server" />
    </form>
</body>
</html>
