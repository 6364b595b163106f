<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelrarenNewPartyDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>New Party Linking</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lbloutletName" runat="server" />
        <asp:Label ID="lblcontactnumber" runat="server" />
        <asp:Label ID="lbloutletAddress" runat="server" />
        <asp:Label ID="lblOwnerName" runat="server" />
        <asp:Label ID="lblRouteNameI" runat="server" />
        <asp:HiddenField ID="hdfPartyid" runat="server" />
        <asp:TextBox ID="txtSearch" runat="server" />
        <asp:HiddenField ID="hfCustomerId" runat="server" />
        <asp:RadioButtonList ID="rblOutletName" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Link" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:Label ID="errLbl" runat="server" />
    </form>
</body>
</html>
