<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistPartyOctroiReimbSummary" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Distributor Party Octroi Reimbursement Summary</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="cmbBrand" runat="server" />
        <asp:Label ID="lblOZ" runat="server" />
        <asp:DropDownList ID="cmbOZ" runat="server" />
        <asp:Label ID="lblCustomer" runat="server" />
        <asp:TextBox ID="txtCustomerName" runat="server" />
                <ajaxToolkit:TextBoxWatermarkExtender ID="twmName" runat="server" TargetControlID="txtCustomerName" />
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        Area
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="..." OnClick="MyLnkButton_Click" />
        From Date
        <asp:TextBox ID="txtFromDate" runat="server" />
        To Date
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
