<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorCustomerLinkReport" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Customer Link Report</title>
    <script type="text/javascript">
        // Checks or clears every box of the grid named boxId as the header box allId is.
        function checkAllBoxes(grid, allId, boxId) {
            var all = document.getElementById(allId);
            var boxes = document.querySelectorAll("input[id$='_" + boxId + "']");
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = all.checked;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:CheckBox ID="chkAllDistributor" runat="server" Text="All" />
        <asp:GridView ID="grdDistributor" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Distributor">
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxDistributor" runat="server" Text='<%# Eval("Distributor") %>' />
                        <asp:TextBox ID="txtDistributor" runat="server" Text='<%# Eval("Distributorid") %>' style="display:none" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" Enabled="false" OnClick="btnExcel_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDistCustLink" />
        <asp:DataGrid ID="dgDistCustLink" runat="server" PagerStyle-Visible="false" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDistCustLink" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDistCustLink" />
    </form>
</body>
</html>
