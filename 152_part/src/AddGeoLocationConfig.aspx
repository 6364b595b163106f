<%@ Page Language="C#" AutoEventWireup="true" Inherits="AddGeoLocationConfig" %>
<!DOCTYPE html>
<html>
<head>
    <title>Add Geo Location Configuration</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblerror" runat="server" />
        <asp:TextBox ID="txtKey" runat="server" />
        <asp:Table ID="FieldsPlaceholder" runat="server" />
        <asp:Button ID="btnAddMore" runat="server" Text="Add More" OnClick="btnAddMore_Click" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
