<%@ Page Language="C#" AutoEventWireup="true" Inherits="AddReportingCutOffDate" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Reporting Cut Off Date</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="lblMode" runat="server" />
        Cut Off Date
        <asp:TextBox ID="lblCutOffDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="lblCutOffDt" Format="dd-MMM-yyyy" />
        <asp:CheckBox ID="chkAll" runat="server" Text="All" AutoPostBack="true" OnCheckedChanged="chkAll_CheckedChanged" />
        <asp:ListBox ID="lbDistributor" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" Enabled="false" OnClick="btnAdd_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
