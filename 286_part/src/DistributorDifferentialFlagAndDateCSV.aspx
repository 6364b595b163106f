<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorDifferentialFlagAndDateCSV" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Differential Flag And Date CSV</title>
    <script type="text/javascript">
        function Confirm() { document.getElementById('confirm_value').value = confirm('Set the differential flag and dates?') ? 'Yes' : 'No'; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <input type="hidden" id="confirm_value" name="confirm_value" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import CSV" OnClick="btnImportExcel_click" />
        <asp:Label ID="errLbl" runat="server" />
        <asp:DataGrid ID="gvDiffCutOffCSV" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Distributor Id"><ItemTemplate><asp:Label ID="lblID" runat="server" Text='<%# Eval("DistributorId") %>' /></ItemTemplate></asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Distributor"><ItemTemplate><asp:Label ID="lblName" runat="server" Text='<%# Eval("Distributor") %>' /></ItemTemplate></asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Differential Cut Off Date"><ItemTemplate><asp:Label ID="lblDiffCutOffDate" runat="server" Text='<%# Eval("DifferentialCutOffDate") %>' /></ItemTemplate></asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Min Date"><ItemTemplate><asp:Label ID="lblMinDate" runat="server" Text='<%# Eval("MinDate") %>' /></ItemTemplate></asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Max Date"><ItemTemplate><asp:Label ID="lblMaxDate" runat="server" Text='<%# Eval("MaxDate") %>' /></ItemTemplate></asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Valid Date"><ItemTemplate><asp:CheckBox ID="chkValidDate" runat="server" /></ItemTemplate></asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Set Differential Flag"><ItemTemplate><asp:CheckBox ID="chkSetDiffFlag" runat="server" /></ItemTemplate></asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Message"><ItemTemplate><asp:Label ID="lblMessage" runat="server" Text='<%# Eval("Message") %>' /></ItemTemplate></asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClientClick="Confirm()" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnPostData" runat="server" Text="Post Data" OnClick="btnPostData_Click" />
        <asp:Label ID="lblMessasge" runat="server" />
    </form>
</body>
</html>
