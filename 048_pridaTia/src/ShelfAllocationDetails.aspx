<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.ShelfAllocationDetails" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Shelf Allocation Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblMode" runat="server" />
        Outlet Name <asp:TextBox ID="txtOutletName" runat="server" />
        Outlet Address <asp:TextBox ID="txtAddress" runat="server" />
        Selsalix Code <asp:TextBox ID="txtSelsalixCode" runat="server" />
        Owner Name <asp:TextBox ID="txtOwnerName" runat="server" />
        SR Name <asp:TextBox ID="txtSRName" runat="server" />
        Email Of Outlet <asp:TextBox ID="txtEmailOfOutlet" runat="server" />
        Letter Dated <asp:TextBox ID="txtLetterDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtLetterDt" Format="dd-MMM-yyyy" />
        From Date <asp:TextBox ID="txtFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtFromDt" Format="dd-MMM-yyyy" />
        To Date <asp:TextBox ID="txtToDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender3" runat="server" TargetControlID="txtToDt" Format="dd-MMM-yyyy" />
        Amount <asp:TextBox ID="txtAmount" runat="server" />
        Mode Of Settlement <asp:TextBox ID="txtModeOfSet" runat="server" />
        Time For Settlement <asp:TextBox ID="txtTimeForSet" runat="server" />
        Email Id <asp:TextBox ID="txtMailId" runat="server" />
        Email To Name <asp:TextBox ID="txtMailToName" runat="server" />
        CC Email Id <asp:TextBox ID="txtCCMailId" runat="server" />
        Remark <asp:TextBox ID="txtRemark" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
