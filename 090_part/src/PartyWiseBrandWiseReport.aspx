<%@ Page Language="C#" AutoEventWireup="true" Inherits="PartyWiseBrandWiseReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Party Wise Brand Wise Average Report</title>
    <script type="text/javascript">
        // All Brands clears the brands ticked one by one.
        function checkDistributor() {
            var boxes = document.querySelectorAll("#chkBrand input[type=checkbox]");
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = false;
        }
    </script>
</head>
<body>
    <form id="frmPartyWiseBrandWise" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblBrand" runat="server" Text="Brand" />
        <asp:CheckBox ID="chkAllBrand" runat="server" Text="All Brands" />
        <div id="div1" runat="server"><asp:CheckBoxList ID="chkBrand" runat="server" /></div>
        <asp:Label ID="lblFromdate" runat="server" Text="From" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderFrom" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblToDate" runat="server" Text="To" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderTo" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        <table id="tblPartyWiseBrandWise" runat="server">
            <tr><td>
                <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgPartyBrandWiseReport" OnCommand="dgLeftNav_Command" />
                <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgPartyBrandWiseReport" OnCommand="dgCenterNav_Command" />
                <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgPartyBrandWiseReport" OnCommand="dgRightNav_Command" />
                <asp:DataGrid ID="dgPartyBrandWiseReport" runat="server" />
            </td></tr>
        </table>
    </form>
</body>
</html>
