<%@ Page Language="C#" AutoEventWireup="true" Inherits="PartyWiseBrandWiseContribution" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Party Wise Brand Wise Contribution</title>
    <script type="text/javascript">
        // All Brands clears the brands ticked one by one.
        function checkDistributor() {
            var boxes = document.querySelectorAll("#chkBrand input[type=checkbox]");
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = false;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        Distributor <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:CheckBox ID="chkAllBrand" runat="server" Text="All Brands" />
        <asp:CheckBoxList ID="chkBrand" runat="server" />
        From <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        To <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        Top <asp:TextBox ID="txtTopNo" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgPartyWiseBrandWiseContribution" OnCommand="dgLeftNav_Command" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgPartyWiseBrandWiseContribution" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgPartyWiseBrandWiseContribution" OnCommand="dgRightNav_Command" />
        <asp:DataGrid ID="dgPartyWiseBrandWiseContribution" runat="server" />
    </form>
</body>
</html>
