<%@ Page Language="C#" AutoEventWireup="false" Inherits="AddDistributorLink" %>
<!DOCTYPE html>
<html>
<head>
    <title>Add Distributor Item Link</title>
</head>
<body>
    <form id="form1" runat="server">
        Distillery <asp:DropDownList ID="cmbDistillery" runat="server" />
        Distributor <asp:DropDownList ID="cmbDistributor" runat="server" AutoPostBack="true" />
        <asp:CheckBoxList ID="CheckBoxList1" runat="server" />
        <asp:Button ID="btSelect" runat="server" Text="Select" />
        <asp:CheckBoxList ID="CheckBoxList2" runat="server" />
        <asp:Button ID="btAdd" runat="server" Text="Add" />
    </form>
</body>
</html>
