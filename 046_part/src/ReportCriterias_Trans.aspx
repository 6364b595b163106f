<%@ Page Language="C#" AutoEventWireup="true" Inherits="ReportCriterias_Trans" %>
<!DOCTYPE html>
<html>
<head><title>Sales Analysis</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:MultiView ID="mvSales" runat="server" ActiveViewIndex="0" OnActiveViewChanged="mvSales_ActiveViewChanged">
            <asp:View ID="vwCriteria" runat="server">
                <asp:Label ID="lblDateMessage" runat="server" />
                <asp:DropDownList ID="cmbOption" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbOption_SelectedIndexChanged">
                    <asp:ListItem>Current Month To Date</asp:ListItem>
                    <asp:ListItem>Current Financial Year To Date</asp:ListItem>
                    <asp:ListItem>Previous Month</asp:ListItem>
                    <asp:ListItem>Previous Financial Year</asp:ListItem>
                    <asp:ListItem>Last N Days</asp:ListItem>
                    <asp:ListItem>Current Week</asp:ListItem>
                    <asp:ListItem>Last Week</asp:ListItem>
                    <asp:ListItem>Date Wise</asp:ListItem>
                    <asp:ListItem>From Date - To Date</asp:ListItem>
                </asp:DropDownList>
                <asp:TextBox ID="lblFromDt" runat="server" Enabled="false" /> <asp:TextBox ID="lblToDt" runat="server" Enabled="false" />
                <asp:Label ID="lblNDays" runat="server" Text="Days" Visible="false" /> <asp:TextBox ID="txtNDays" runat="server" Visible="false" OnTextChanged="txtNDays_TextChanged" />
                <asp:ListBox ID="lstGroup" runat="server" />
                <asp:Button ID="btnAddRows" runat="server" Text="Rows &gt;" OnClick="btnAddRows_Click" />
                <asp:Button ID="btnAddCol" runat="server" Text="Columns &gt;" OnClick="btnAddCol_Click" />
                <asp:ListBox ID="lstRows" runat="server" AutoPostBack="true" OnSelectedIndexChanged="lstRows_SelectedIndexChanged" />
                <asp:Button ID="btnRemoveRow" runat="server" Text="&lt; Row" OnClick="btnRemoveRow_Click" />
                <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
                <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
                <asp:Button ID="btnRowToCol" runat="server" Text="Row to Column" OnClick="btnRowToCol_Click" />
                <asp:ListBox ID="lstColumns" runat="server" />
                <asp:Button ID="btnRemoveCol" runat="server" Text="&lt; Column" OnClick="btnRemoveCol_Click" />
                <asp:Button ID="btnColUp" runat="server" Text="Up" OnClick="btnColUp_Click" />
                <asp:Button ID="btnColDown" runat="server" Text="Down" OnClick="btnColDown_Click" />
                <asp:DropDownList ID="ddlCriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCriteria_SelectedIndexChanged" />
                <asp:DropDownList ID="ddlValue" runat="server" />
                <asp:TextBox ID="txtAreaName" runat="server" /><asp:TextBox ID="txtAreaID" runat="server" />
                <asp:Button ID="btnGetTree" runat="server" Text="..." />
                <asp:Button ID="btnAddCriteria" runat="server" Text="Add Filter" OnClick="btnAddCriteria_Click" />
                <asp:ListBox ID="lstCriteria" runat="server" />
                <asp:Button ID="btnRemoveCriteria" runat="server" Text="Remove Filter" OnClick="btnRemoveCriteria_Click" />
                <asp:Button ID="btnOrderBy" runat="server" Text="Order By" OnClick="btnOrderBy_Click" />
                <asp:ListBox ID="lstOrderBy" runat="server" AutoPostBack="true" OnSelectedIndexChanged="lstOrderBy_SelectedIndexChanged" />
                <asp:Button ID="btnOrderUp" runat="server" Text="Up" OnClick="btnOrderUp_Click" />
                <asp:Button ID="btnOrderDown" runat="server" Text="Down" OnClick="btnOrderDown_Click" />
                <asp:Button ID="btnRemoveOrderBy" runat="server" Text="Remove" OnClick="btnRemoveOrderBy_Click" />
                <asp:Button ID="btnSubTotalBy" runat="server" Text="Sub Total By" OnClick="btnSubTotalBy_Click" />
                <asp:ListBox ID="lstSubTotalBy" runat="server" />
                <asp:Button ID="btnSubTotalRemove" runat="server" Text="Remove" OnClick="btnSubTotalRemove_Click" />
                <asp:CheckBox ID="chkOrderBy" runat="server" Text="Order by total" />
                Having <asp:TextBox ID="txtHaving" runat="server" />
                <asp:DropDownList ID="ddlDataClause" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDataClause_SelectedIndexChanged">
                    <asp:ListItem>SALE</asp:ListItem>
                    <asp:ListItem>FREE</asp:ListItem>
                    <asp:ListItem>BOTH</asp:ListItem>
                </asp:DropDownList>
                <asp:DropDownList ID="ddlInvTP" runat="server">
                    <asp:ListItem Value="0">Sales</asp:ListItem>
                    <asp:ListItem Value="1">Invoice Count</asp:ListItem>
                </asp:DropDownList>
                Top <asp:TextBox ID="TextBox7" runat="server" />
                <asp:Panel ID="PanelOutputIn" runat="server" Visible="false"><asp:DropDownList ID="ddlValueQty" runat="server" /></asp:Panel>
                <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
                <asp:Button ID="btnGenrate" runat="server" Text="Generate" OnClick="btnGenrate_Click" />
            </asp:View>
            <asp:View ID="vwReport" runat="server">
                <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
                <iframe id="ifurl" name="ifurl" src="about:blank"></iframe>
                <script type="text/javascript">
                    function seturl() { document.getElementById('ifurl').src = 'Test.aspx?ID=<%= Session["frurl"] %>'; }
                </script>
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
