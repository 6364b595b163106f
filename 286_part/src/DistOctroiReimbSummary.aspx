<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistOctroiReimbSummary" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Distributor Octroi Reimbursement Summary</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClick="MyLnkButton_Click" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="cmbBrand" runat="server" />
        <asp:Label ID="lblOZ" runat="server" />
        <asp:DropDownList ID="cmbOZ" runat="server" />
        <asp:Label ID="lblFromDate" runat="server" Text="From Date :" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="Label2" runat="server" Text="To Date :" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" OnClick="btnExcel_Click" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
