<%@ Page Language="C#" AutoEventWireup="true" Inherits="PriceListSequenceDetails" %>
<!DOCTYPE html>
<html>
<head id="HEAD1" runat="server">
    <title>Price List Sequence Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblDispOrder" runat="server" Text="Display Order" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator8" runat="server" ControlToValidate="txtName" ErrorMessage="Please enter the display order" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />
        <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
    </form>
</body>
</html>
