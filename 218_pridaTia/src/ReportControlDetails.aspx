<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.ReportControlDetails" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Report Control Details</title>
    <script type="text/javascript">
        function MyValidation() {
            if (document.getElementById('txtControlId').value == '' || document.getElementById('txtControlName').value == '') {
                alert('Enter the Control Id and the Control Name.');
                return false;
            }
            return true;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblTitle" runat="server" />
        <asp:Label ID="lblSystemControl" runat="server" Text="Control Id" />:
        <asp:DropDownList ID="cmbControl" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbControl_SelectedIndexChanged" />
        <asp:TextBox ID="txtControlId" runat="server" />
        <asp:Label ID="lblUserControlName" runat="server" Text="Control Name" />: <asp:TextBox ID="txtControlName" runat="server" />
        <asp:Label ID="lblParameter" runat="server" Text="Parameter" />: <asp:TextBox ID="txtParameter" runat="server" />
        <asp:Label ID="lblReference" runat="server" Text="Reference Column" />: <asp:TextBox ID="txtRefColumn" runat="server" />
        <asp:CheckBox ID="chkApplicable" runat="server" Text="Applicable" />
        <asp:CheckBox ID="chkCriteria" runat="server" Text="Criteria" />
        <asp:CheckBox ID="chkIsInvCount" runat="server" Text="Invoice Count" />
        <asp:CheckBox ID="chkIsDateControl" runat="server" Text="Date Control" />
        <asp:CheckBox ID="chkIsSelrarenApp" runat="server" Text="Selraren Order" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
