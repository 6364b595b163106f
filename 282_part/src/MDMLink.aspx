<%@ Page Language="C#" AutoEventWireup="false" Inherits="MDMLink" %>
<!DOCTYPE html>
<html>
<head>
    <title>MDM Customer Link</title>
</head>
<body>
    <form id="form1" runat="server">
        MDM Id: <asp:Label ID="lblMDMIDValue" runat="server" />
        Name: <asp:Label ID="lblNameValue" runat="server" />
        Address: <asp:Label ID="lblAddressValue" runat="server" />
        Pin: <asp:Label ID="lblPinValue" runat="server" />
        Contact Person: <asp:Label ID="lblContactPersonValue" runat="server" />
        <asp:Label ID="lblAutoCustomer" runat="server" />
        <asp:TextBox ID="txtCustomerCode" runat="server" />
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <asp:Label ID="lblSoundexCustomer" runat="server" />
        <asp:CheckBoxList ID="CheckBoxList1" runat="server" />
        <asp:Button ID="btUpdate" runat="server" Text="Update" OnClick="btUpdate_Click" />
        <asp:Button ID="btCancel" runat="server" Text="Cancel" OnClick="btCancel_Click" />
    </form>
</body>
</html>
