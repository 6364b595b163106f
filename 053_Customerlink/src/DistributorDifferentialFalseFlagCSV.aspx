<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorDifferentialFalseFlagCSV" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Distributor Differential False Flag CSV</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_click" />
        <asp:Label ID="errLbl" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <div id="dvGrid" runat="server">
            <asp:DataGrid ID="gvDiffCutOffCSV" runat="server" PagerStyle-Visible="false" />
        </div>
    </form>
</body>
</html>
