<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.DistributorDivisionVerificationDetails" %>
<!DOCTYPE html>
<html>
<head id="HEAD1" runat="server">
    <title>Distributor Division Verification Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager3" runat="server" />
        <asp:Label ID="lblMode" runat="server" Text="Edit: " />
        <asp:Label ID="lblDistributor" runat="server" /> <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblDivision" runat="server" /> <asp:DropDownList ID="ddlDivision" runat="server" />
        <asp:Label ID="lblValidatedFromDate" runat="server" Text="Validated From Date" /> <asp:TextBox ID="lblFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="lblFromDt" Format="dd-MMM-yyyy" />
        <asp:CheckBox ID="chkIsValidated" runat="server" Text="Is Validated" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
    </form>
</body>
</html>
