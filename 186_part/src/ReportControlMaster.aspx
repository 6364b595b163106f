<%@ Page Language="C#" AutoEventWireup="true" Inherits="ReportControlMasterPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Report Control Master</title>
    <script type="text/javascript">
        function MyValidation() {
            if (document.getElementById('txtControlName').value == '') { alert('Enter the control name.'); return false; }
            if (document.getElementById('cmbControl').selectedIndex == 0) { alert('Select a group.'); return false; }
            return true;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblControlName" runat="server" Text="Control Name" />
        <asp:TextBox ID="txtControlName" runat="server" />
        <asp:Label ID="lblControl" runat="server" Text="Group" />
        <asp:DropDownList ID="cmbControl" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbControl_SelectedIndexChanged" />
        <asp:CheckBox ID="CheckBox1" runat="server" Text="Applicable" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
