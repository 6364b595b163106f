<%@ Page Language="C#" AutoEventWireup="true" Inherits="Settings" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Change Password</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Panel ID="Panel1" runat="server">
            <asp:Label ID="LblChangePass" runat="server" Text="Change Password" />
            <asp:Label ID="lblUserMessage" runat="server" />
            <asp:Label ID="lblCurrentPass" runat="server" Text="Current Password:" />
            <asp:TextBox ID="txtCurrentPass" runat="server" TextMode="Password" />
            <asp:Label ID="lblNewPassword" runat="server" Text="New Password:" />
            <asp:TextBox ID="txtNewPass" runat="server" TextMode="Password" />
            <asp:Label ID="Label2" runat="server" Text="Confirm New Password:" />
            <asp:TextBox ID="txtConfNewPass" runat="server" TextMode="Password" />
            <asp:CompareValidator ID="CompareValidatortxtConfirmPass" runat="server" ControlToValidate="txtConfNewPass" ControlToCompare="txtNewPass" EnableClientScript="false" Display="Dynamic" ErrorMessage="The passwords do not match." />
            <asp:Button ID="btnSubmitPassword" runat="server" Text="Submit" OnClick="btnSubmitPassword_Click" />
            <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" CausesValidation="false" />
            <asp:Button ID="btnCancle" runat="server" Text="Cancel" Visible="false" OnClick="btnCancle_Click" CausesValidation="false" />
            <asp:Label ID="errlabel" runat="server" />
        </asp:Panel>
    </form>
</body>
</html>
