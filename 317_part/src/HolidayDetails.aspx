<%@ Page Language="C#" AutoEventWireup="true" Inherits="HolidayDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Holiday Details</title>
</head>
<body>
    <form id="form1" runat="server">
        Date <asp:Label ID="lblFromDt" runat="server" />
        Remarks <asp:TextBox ID="txtRemarks" runat="server" TextMode="MultiLine" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
