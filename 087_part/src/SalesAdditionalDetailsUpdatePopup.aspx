<%@ Page Language="C#" AutoEventWireup="true" Inherits="SalesAdditionalDetailsUpdatePopup" %>
<!DOCTYPE html>
<html>
<head>
    <title>Sales Additional Details Update</title>
</head>
<body>
    <form id="form1" runat="server">
        Voucher <asp:Label ID="lblVoucherName" runat="server" />
        Hospital <asp:TextBox ID="txtCustomerCode" runat="server" />
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        Surgeon <asp:TextBox ID="txtSurgeoun" runat="server" />
        <asp:HiddenField ID="hdfSurgeonId" runat="server" />
        Sales Representative <asp:DropDownList ID="ddlSalesRepName" runat="server" />
        Remark <asp:TextBox ID="txtRemark" runat="server" TextMode="MultiLine" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:GridView ID="gvItemDetails" runat="server" AllowPaging="true" PageSize="10" OnPageIndexChanging="gvItemDetails_PageIndexChanging" />
    </form>
</body>
</html>
