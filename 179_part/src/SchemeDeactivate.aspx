<%@ Page Language="C#" AutoEventWireup="true" Inherits="SchemeDeactivate" %>
<!DOCTYPE html>
<html>
<head>
    <title>Scheme Deactivate</title>
</head>
<body>
    <form id="form1" runat="server">
        Area <asp:TextBox ID="txtAreaName" runat="server" /><asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        From <asp:TextBox ID="txtFromDt" runat="server" />
        To <asp:TextBox ID="txtToDt" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:CheckBoxList ID="chkScheme" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
