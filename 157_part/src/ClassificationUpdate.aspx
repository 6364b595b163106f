<%@ Page Language="C#" AutoEventWireup="true" Inherits="ClassificationUpdate" %>
<!DOCTYPE html>
<html>
<head>
    <title>Classification Update</title>
</head>
<body>
    <form id="form1" runat="server">
        Source <asp:DropDownList ID="ddlSourceClassification" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSourceClassification_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlSourceClassificationValue" runat="server" />
        Target <asp:DropDownList ID="ddlTargetClassification" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTargetClassification_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlTargetClassificationValue" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
