<%@ Page Language="C#" AutoEventWireup="true" Inherits="StockAnalysis" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Stock Analysis</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblHeading" runat="server" />
        <asp:MultiView ID="mvStock" runat="server" ActiveViewIndex="0" OnActiveViewChanged="mvStock_ActiveViewChanged">
            <asp:View ID="View1" runat="server">
                <asp:Label ID="lblDateMessage" runat="server" />
                <asp:ListBox ID="lstGroup" runat="server" />
                <asp:Button ID="btnAddRows" runat="server" Text="Rows &gt;" OnClick="btnAddRows_Click" />
                <asp:Button ID="btnRemoveRow" runat="server" Text="&lt; Row" OnClick="btnRemoveRow_Click" />
                <asp:ListBox ID="lstRows" runat="server" />
                <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
                <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
                <asp:Button ID="btnAddCol" runat="server" Text="Columns &gt;" OnClick="btnAddCol_Click" />
                <asp:Button ID="btnRemoveCol" runat="server" Text="&lt; Column" OnClick="btnRemoveCol_Click" />
                <asp:ListBox ID="lstColumns" runat="server" />
                <asp:Button ID="btnColUp" runat="server" Text="Up" OnClick="btnColUp_Click" />
                <asp:Button ID="btnColDown" runat="server" Text="Down" OnClick="btnColDown_Click" />
                <asp:Button ID="btnColToRow" runat="server" Text="Column To Row" OnClick="btnColToRow_Click" />
                <asp:Button ID="btnRowToCol" runat="server" Text="Row To Column" OnClick="btnRowToCol_Click" />
                Stock As On <asp:TextBox ID="txtFromDate" runat="server" />
                <asp:DropDownList ID="ddlCriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCriteria_SelectedIndexChanged" />
                <asp:DropDownList ID="ddlValue" runat="server" />
                <asp:Button ID="btnAddCriteria" runat="server" Text="Add Filter" OnClick="btnAddCriteria_Click" />
                <asp:ListBox ID="lstCriteria" runat="server" />
                <asp:Button ID="btnRemoveCriteria" runat="server" Text="Remove Filter" OnClick="btnRemoveCriteria_Click" />
                <asp:Button ID="btnGenrate" runat="server" Text="Generate" OnClick="btnGenrate_Click" />
                <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
            </asp:View>
            <asp:View ID="View2" runat="server">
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
