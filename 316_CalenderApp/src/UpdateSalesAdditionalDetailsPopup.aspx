<%@ Page Language="C#" AutoEventWireup="true" Inherits="UpdateSalesAdditionalDetailsPopup" %>
<!DOCTYPE html>
<html>
<head>
    <title>Update Sales Additional Details</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblVoucherName" runat="server" />
        <asp:DropDownList ID="ddlHospitalName" runat="server" />
        <asp:DropDownList ID="ddlSalesRepName" runat="server" />
        <asp:DropDownList ID="ddlSurgeonName" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:Label ID="errLabel" runat="server" />
    </form>
</body>
</html>
