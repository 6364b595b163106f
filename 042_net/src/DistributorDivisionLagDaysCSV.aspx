<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorDivisionLagDaysCSV" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Division Lag Days</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="errLbl" runat="server" />
        <asp:GridView ID="gvDistDivLagDaysCSV" runat="server" />
    </form>
</body>
</html>
