<%@ Page Language="C#" AutoEventWireup="false" Inherits="ContractMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Contract Master</title>
</head>
<body>
    <form id="frmContractMaster" runat="server">
        <asp:Label ID="lblCustomerName" runat="server" Text="Customer" />
        <asp:TextBox ID="txtCustomerName" runat="server" />
        <asp:Label ID="lblAssetType" runat="server" Text="Asset Type" />
        <asp:DropDownList ID="ddlAssetType" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Records" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgContractMaster" />
            <asp:DataGrid ID="dgContractMaster" runat="server" AllowPaging="true" PageSize="20" PagerStyle-Visible="false" />
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgContractMaster" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgContractMaster" />
        </div>
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
