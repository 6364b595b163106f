<%@ Page Language="C#" AutoEventWireup="true" Inherits="SchemeMulti" %>
<!DOCTYPE html>
<html>
<head>
    <title>Scheme Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:CheckBoxList ID="chkMultiScheme" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" OnClick="btnDisplay_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" OnClick="btnExcel_Click" />
        <asp:DataGrid ID="dgScheme" runat="server" />
    </form>
</body>
</html>
