<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.UserAccessRights" %>
<!DOCTYPE html>
<html>
<head><title>User Access Rights</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="Label1" runat="server" Text="Access For" />
        <asp:DropDownList ID="ddlAccessFor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbAccessFor_SelectedIndexChanged">
            <asp:ListItem Value="0" Text="Select" />
            <asp:ListItem Value="1" Text="Control Access Rights" />
            <asp:ListItem Value="2" Text="Menu Access Rights" />
        </asp:DropDownList>
    </form>
</body>
</html>
