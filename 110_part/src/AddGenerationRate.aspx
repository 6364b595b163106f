<%@ Page Language="C#" AutoEventWireup="true" Inherits="AddGenerationRate" %>
<!DOCTYPE html>
<html>
<head>
    <title>Add Generation Rate</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Table ID="Table1" runat="server" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" CausesValidation="false" />
    </form>
</body>
</html>
