<%@ Page Language="C#" AutoEventWireup="false" Inherits="MDMItemLink" %>
<!DOCTYPE html>
<html>
<head>
    <title>MDM Item Link</title>
</head>
<body>
    <form id="form1" runat="server">
        MDM Id: <asp:Label ID="lblMDMIDValue" runat="server" />
        Name: <asp:Label ID="lblNameValue" runat="server" />
        Volume: <asp:Label ID="lblVolumeValue" runat="server" />
        <asp:Label ID="lblAutoItem" runat="server" />
        <asp:TextBox ID="txtItemCode" runat="server" />
        <asp:HiddenField ID="hdfItemid" runat="server" />
        <asp:Label ID="lblSoundexCustomer" runat="server" />
        <asp:CheckBoxList ID="CheckBoxList1" runat="server" />
        <asp:Button ID="btUpdate" runat="server" Text="Update" OnClick="btUpdate_Click" />
        <asp:Button ID="btCancel" runat="server" Text="Cancel" OnClick="btCancel_Click" />
    </form>
</body>
</html>
