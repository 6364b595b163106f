<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.DashboardGraphTabDetails" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Dashboard Graph Tab Details</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:TextBox ID="txttabName" runat="server" />
        <asp:CheckBox ID="chkIsPage" runat="server" Text="Is Page" AutoPostBack="true" OnCheckedChanged="chkIsPage_CheckedChanged" />
        <div id="IsPageDiv" runat="server">
            <asp:Label ID="lblURL" runat="server" Text="URL :" />
            <asp:TextBox ID="txtURL" runat="server" />
        </div>
        <asp:CheckBox ID="chkIsUOMApplicable" runat="server" Text="Is UOM Applicable" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Visible="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
