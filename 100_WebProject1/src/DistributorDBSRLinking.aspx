<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorDBSRLinking" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Distributor DBSR Linking</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor :" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblDBSR" runat="server" Text="DBSR" /> <asp:ListBox ID="lstDBSR" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblLicenceType" runat="server" /> <asp:ListBox ID="lstLicenceType" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblArea" runat="server" /> <asp:ListBox ID="lstArea" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblOctroiZone" runat="server" /> <asp:ListBox ID="lstOctroiZone" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblCustomerClass" runat="server" /> <asp:ListBox ID="lstCustomerClass" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblParty" runat="server" /> <asp:ListBox ID="lstParty" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblNewDBSR" runat="server" Text="New DBSR" /> <asp:DropDownList ID="ddlNewDBSR" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
    </form>
</body>
</html>
