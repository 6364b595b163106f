<%@ Page Language="C#" AutoEventWireup="true" Inherits="QueryExecuterForSettings" %>
<!DOCTYPE html>
<html>
<head>
    <title>Query Executer For Settings</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMessage" runat="server" />
        <table id="tblQueryExecuter" runat="server">
            <tr>
                <td>
                    <asp:TextBox ID="txtQuery" runat="server" TextMode="MultiLine" />
                    <asp:Button ID="btnExecute" runat="server" Text="Execute" OnClick="btnExecute_Click" />
                    <asp:Button ID="btnExportExcel" runat="server" Text="Execute To Excel" OnClick="btnExportExcel_Click" />
                    <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
                    <asp:CheckBox ID="chkColHead" runat="server" Text="Column Heading" Checked="true" />
                    <asp:CheckBox ID="chkSrNo" runat="server" Text="Serial No" />
                    <asp:DropDownList ID="cmbFormat" runat="server">
                        <asp:ListItem>HTML</asp:ListItem>
                        <asp:ListItem>Excel</asp:ListItem>
                        <asp:ListItem>CSV</asp:ListItem>
                        <asp:ListItem>Text</asp:ListItem>
                    </asp:DropDownList>
                    <asp:Button ID="btnExcel" runat="server" Text="Export" OnClick="btnExcel_Click" />
                </td>
            </tr>
        </table>
        <asp:DataGrid ID="dgOutput" runat="server" />
    </form>
</body>
</html>
