<%@ Page Language="C#" AutoEventWireup="true" Inherits="AreaLevelDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Area Level</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblName" runat="server" Text="Level Name" />
        <asp:TextBox ID="txtLevelName" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtLevelName" ErrorMessage="Enter the level name" />
        Sequence No <asp:TextBox ID="txtSeqNo" runat="server" />
        <asp:Button ID="btnAddNew" runat="server" Text="Add" OnClick="btnAddNew_Click" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" Visible="false" />
    </form>
</body>
</html>
