<%@ Page Language="C#" AutoEventWireup="true" Inherits="InsertCustomerProjection" %>
<!DOCTYPE html>
<html>
<head>
    <title>Customer Projection</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        LYTD Sale <asp:TextBox ID="txtLYTDSale" runat="server" />
        LYTD Avg <asp:TextBox ID="txtLYTDAvg" runat="server" />
        YTD Sale <asp:TextBox ID="txtYTDSale" runat="server" />
        YTD Avg <asp:TextBox ID="txtYTDAvg" runat="server" />
        Growth <asp:TextBox ID="txtGrowth" runat="server" />
        LY This Month Sale <asp:TextBox ID="txtLYTMSale" runat="server" />
        TY Last Month Sale <asp:TextBox ID="txtTYLMSale" runat="server" />
        Projection <asp:TextBox ID="txtProjection" runat="server" AutoPostBack="true" OnTextChanged="txtProjection_TextChanged" />
        Estimated Growth <asp:TextBox ID="txtEstimatedGrouth" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
