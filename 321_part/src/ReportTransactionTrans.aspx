<%@ Page Language="C#" AutoEventWireup="true" Inherits="ReportTransactionTrans" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Stock And Sales Analysis</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:MultiView ID="mvStnsls" runat="server" ActiveViewIndex="0" OnActiveViewChanged="mvStnsls_ActiveViewChanged">
            <asp:View ID="vwCriteria" runat="server">
                <asp:Label ID="lblDateMessage" runat="server" />
                <asp:DropDownList ID="cmbOption" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbOption_SelectedIndexChanged">
                    <asp:ListItem>Month To Date</asp:ListItem>
                    <asp:ListItem>Year To Date</asp:ListItem>
                    <asp:ListItem>Last Month To Date</asp:ListItem>
                    <asp:ListItem>Last Year To Date</asp:ListItem>
                    <asp:ListItem>Last N Days</asp:ListItem>
                    <asp:ListItem>Week To Date</asp:ListItem>
                    <asp:ListItem>Last Week To Date</asp:ListItem>
                    <asp:ListItem>Date</asp:ListItem>
                    <asp:ListItem>From Date - To Date</asp:ListItem>
                </asp:DropDownList>
                <asp:TextBox ID="txtFromDate" runat="server" /> <asp:TextBox ID="txtToDate" runat="server" />
                <asp:Label ID="lblNDays" runat="server" Text="Days" Visible="false" /> <asp:TextBox ID="txtNDays" runat="server" Visible="false" AutoPostBack="true" OnTextChanged="txtNDays_TextChanged" />
                <asp:ListBox ID="lstGroup" runat="server" />
                <asp:Button ID="btnAddRows" runat="server" Text="Rows &gt;" OnClick="btnAddRows_Click" />
                <asp:Button ID="btnAddCol" runat="server" Text="Columns &gt;" OnClick="btnAddCol_Click" />
                <asp:ListBox ID="lstRows" runat="server" />
                <asp:Button ID="btnRemoveRow" runat="server" Text="&lt; Row" OnClick="btnRemoveRow_Click" />
                <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
                <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
                <asp:Button ID="btnRowToCol" runat="server" Text="Row to Column" OnClick="btnRowToCol_Click" />
                <asp:Button ID="btnColToRow" runat="server" Text="Column to Row" OnClick="btnColToRow_Click" />
                <asp:ListBox ID="lstColumns" runat="server" />
                <asp:Button ID="btnRemoveCol" runat="server" Text="&lt; Column" OnClick="btnRemoveCol_Click" />
                <asp:Button ID="btnColUp" runat="server" Text="Up" OnClick="btnColUp_Click" />
                <asp:Button ID="btnColDown" runat="server" Text="Down" OnClick="btnColDown_Click" />
                <asp:DropDownList ID="ddlCriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCriteria_SelectedIndexChanged" />
                <asp:DropDownList ID="ddlValue" runat="server" />
                <asp:Button ID="btnAddCriteria" runat="server" Text="Add Filter" OnClick="btnAddCriteria_Click" />
                <asp:ListBox ID="lstValue" runat="server" />
                <asp:Button ID="btnRemoveCriteria" runat="server" Text="Remove Filter" OnClick="btnRemoveCriteria_Click" />
                <asp:RadioButtonList ID="rdoRowCol" runat="server">
                    <asp:ListItem Value="0" Selected="True">Quantity</asp:ListItem>
                    <asp:ListItem Value="1">Amount</asp:ListItem>
                    <asp:ListItem Value="2">Both</asp:ListItem>
                </asp:RadioButtonList>
                <asp:DropDownList ID="ddlInvTP" runat="server">
                    <asp:ListItem Value="0">Stock</asp:ListItem>
                    <asp:ListItem Value="1">Sales</asp:ListItem>
                </asp:DropDownList>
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
