<%@ Page Language="C#" AutoEventWireup="true" Inherits="AreaUserRelevanceDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Area User Relevance Details</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblRegion" runat="server" />
        <asp:DropDownList ID="ddlRegion" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlRegion_SelectedIndexChanged" />
        <asp:Label ID="lblState" runat="server" />
        <asp:DropDownList ID="ddlState" runat="server" />
        Sales rep <asp:TextBox ID="txtuser" runat="server" />
        <asp:Button ID="btnInsert" runat="server" Text="Insert" OnClick="btnInsert_Click" />
        <asp:Button ID="btnEdit" runat="server" Text="Edit" OnClick="btnEdit_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancle" runat="server" Text="Cancel" OnClick="btnCancle_Click" />
        <asp:Label ID="lblerr" runat="server" />
    </form>
</body>
</html>
