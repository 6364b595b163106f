<%@ Page Language="C#" AutoEventWireup="true" Inherits="LPPCReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>LPPC Report</title>
    <script type="text/javascript">
        function checkCustomerClass() {
            var boxes = document.getElementById('chkCustomerClass').getElementsByTagName('input');
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = document.getElementById('chkAllCustomerClass').checked;
        }
        function UncheckALLCustomerClass() { document.getElementById('chkAllCustomerClass').checked = false; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        From Date: <asp:TextBox ID="txtFromDate" runat="server" />
        To Date: <asp:TextBox ID="txtToDate" runat="server" />
        Area: <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="..." OnClick="MyLnkButton_Click" />
        <asp:Label ID="lblDivision" runat="server" Text="Division :" />
        <asp:DropDownList ID="ddlDivision" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor :" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblUser" runat="server" Text="User :" />
        <asp:DropDownList ID="ddlUser" runat="server" />
        Distributors:
        <asp:DropDownList ID="ddlActive" runat="server">
            <asp:ListItem Value="2" Text="All" />
            <asp:ListItem Value="1" Text="Active" />
            <asp:ListItem Value="0" Text="Closed" />
        </asp:DropDownList>
        Reporting UOM: <asp:DropDownList ID="ddlValueQty" runat="server" />
        <asp:CheckBox ID="chkAllCustomerClass" runat="server" Text="All Customer Classes" />
        <asp:CheckBoxList ID="chkCustomerClass" runat="server" RepeatDirection="Horizontal" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReport" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReport" runat="server" AutoGenerateColumns="true" OnItemDataBound="dgReport_ItemDataBound" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReport" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReport" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
