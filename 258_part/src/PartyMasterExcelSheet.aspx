<%@ Page Language="C#" AutoEventWireup="true" Inherits="PartyMasterExcelSheet" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Party Master Excel Sheet</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlTSMName" runat="server" />
        <asp:Button ID="btnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
    </form>
</body>
</html>
