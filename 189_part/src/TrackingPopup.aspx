<%@ Page Language="C#" AutoEventWireup="false" Inherits="TrackingPopup" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Tracking Comments</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tblDynamic" runat="server"></table>
        <textarea id="txtRemark" runat="server" rows="4" cols="50"></textarea>
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:Label ID="lblMsg" runat="server" />
    </form>
</body>
</html>
