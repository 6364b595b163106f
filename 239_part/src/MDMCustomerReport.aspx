<%@ Page Language="C#" AutoEventWireup="true" Inherits="MDMCustomerReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>MDM Customer Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlValue" runat="server" />
        From (dd-MMM-yyyy) <asp:TextBox ID="txtFromDt" runat="server" />
        To (dd-MMM-yyyy) <asp:TextBox ID="txtToDt" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:GridView ID="gdvMDMCustomer" runat="server" AutoGenerateColumns="true" AllowPaging="true" PageSize="20" OnPageIndexChanging="gdvMDMCustomer_PageIndexChanging" />
    </form>
</body>
</html>
