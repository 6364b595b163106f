<%@ Page Language="C#" AutoEventWireup="true" Inherits="ReportCriterias" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Sales Analysis Criteria</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <script type="text/javascript">
            function seturl() { document.getElementById('ifurl').src = 'Test.aspx?ID=<%= Session["frurl"] %>'; }
        </script>
        <asp:Label ID="lblDateMessage" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="lblOutletsOfMsg" runat="server" />
        <asp:MultiView ID="mvSales" runat="server" ActiveViewIndex="0" OnActiveViewChanged="mvSales_ActiveViewChanged">
            <asp:View ID="vwCriteria" runat="server">
                <asp:Panel ID="PanelDatabaseSelection" runat="server" Visible="false">
                    <asp:DropDownList ID="ddlDatabase" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDatabase_SelectedIndexChanged">
                        <asp:ListItem Value="0">LIVE</asp:ListItem>
                        <asp:ListItem Value="1">RPT</asp:ListItem>
                    </asp:DropDownList>
                </asp:Panel>
                <asp:DropDownList ID="ddlSalesfor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSalesfor_SelectedIndexChanged">
                    <asp:ListItem Value="1">Company</asp:ListItem>
                    <asp:ListItem Value="2">Company and Competition</asp:ListItem>
                    <asp:ListItem Value="3">Competition</asp:ListItem>
                </asp:DropDownList>
                <asp:ListBox ID="lstGroup" runat="server" />
                <asp:Label ID="lblDateMessageGrp" runat="server" />
                <asp:Button ID="btnAddRows" runat="server" Text="Add Row" OnClick="btnAddRows_Click" />
                <asp:Button ID="btnAddCol" runat="server" Text="Add Column" OnClick="btnAddCol_Click" />
                <asp:ListBox ID="lstRows" runat="server" AutoPostBack="true" OnSelectedIndexChanged="lstRows_SelectedIndexChanged" />
                <asp:Button ID="btnRemoveRow" runat="server" Text="Remove Row" OnClick="btnRemoveRow_Click" />
                <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
                <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
                <asp:Button ID="btnRowToCol" runat="server" Text="To Column" OnClick="btnRowToCol_Click" />
                <asp:ListBox ID="lstColumns" runat="server" />
                <asp:Button ID="btnRemoveCol" runat="server" Text="Remove Column" OnClick="btnRemoveCol_Click" />
                <asp:Button ID="btnColUp" runat="server" Text="Up" OnClick="btnColUp_Click" />
                <asp:Button ID="btnColDown" runat="server" Text="Down" OnClick="btnColDown_Click" />
                <asp:Button ID="btnOrderBy" runat="server" Text="Order By" OnClick="btnOrderBy_Click" />
                <asp:ListBox ID="lstOrderBy" runat="server" AutoPostBack="true" OnSelectedIndexChanged="lstOrderBy_SelectedIndexChanged" />
                <asp:Button ID="btnOrderUp" runat="server" Text="Up" OnClick="btnOrderUp_Click" />
                <asp:Button ID="btnOrderDown" runat="server" Text="Down" OnClick="btnOrderDown_Click" />
                <asp:Button ID="btnRemoveOrderBy" runat="server" Text="Remove" OnClick="btnRemoveOrderBy_Click" />
                <asp:Button ID="btnSubTotalBy" runat="server" Text="Sub Total By" OnClick="btnSubTotalBy_Click" />
                <asp:ListBox ID="lstSubTotalBy" runat="server" />
                <asp:Button ID="btnSubTotalRemove" runat="server" Text="Remove" OnClick="btnSubTotalRemove_Click" />
                <asp:DropDownList ID="ddlCriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCriteria_SelectedIndexChanged" />
                <asp:TextBox ID="txtValue" runat="server" />
                <asp:AutoCompleteExtender ID="aceValue" runat="server" TargetControlID="txtValue" />
                <asp:HiddenField ID="hdfValueid" runat="server" />
                <asp:TextBox ID="txtAreaName" runat="server" />
                <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
                <asp:LinkButton ID="MyLnkButton" runat="server" Text="Select Area" />
                <asp:Label ID="lblDateMessage1" runat="server" />
                <asp:Button ID="btnAddCriteria" runat="server" Text="Add Criteria" OnClick="btnAddCriteria_Click" />
                <asp:ListBox ID="lstCriteria" runat="server" />
                <asp:Button ID="btnRemoveCriteria" runat="server" Text="Remove Criteria" OnClick="btnRemoveCriteria_Click" />
                <asp:FileUpload ID="fuBrowseExcel" runat="server" />
                <asp:Button ID="btnUploadCriteria" runat="server" Text="Upload Criteria" OnClick="btnUploadCriteria_Click" />
                <asp:DropDownList ID="cmbOption" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbOption_SelectedIndexChanged">
                    <asp:ListItem>Current Month</asp:ListItem>
                    <asp:ListItem>Current Year</asp:ListItem>
                    <asp:ListItem>Last Month</asp:ListItem>
                    <asp:ListItem>Last Year</asp:ListItem>
                    <asp:ListItem>Last N Days</asp:ListItem>
                    <asp:ListItem>Current Week</asp:ListItem>
                    <asp:ListItem>Last Week</asp:ListItem>
                    <asp:ListItem>By the Day</asp:ListItem>
                    <asp:ListItem>Year To Date</asp:ListItem>
                    <asp:ListItem>Other</asp:ListItem>
                </asp:DropDownList>
                <asp:TextBox ID="lblFromDt" runat="server" Enabled="false" />
                <asp:TextBox ID="lblToDt" runat="server" Enabled="false" />
                <asp:Label ID="lblNDays" runat="server" Visible="false" />
                <asp:TextBox ID="txtNDays" runat="server" Visible="false" OnTextChanged="txtNDays_TextChanged" />
                <asp:DropDownList ID="ddlInvTP" runat="server" />
                <asp:DropDownList ID="ddlDataClause" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDataClause_SelectedIndexChanged">
                    <asp:ListItem Value="SALE">Sale</asp:ListItem>
                    <asp:ListItem Value="FREE">Free</asp:ListItem>
                    <asp:ListItem Value="SALEFREE">Sale + Free</asp:ListItem>
                    <asp:ListItem Value="RETURN">Return</asp:ListItem>
                </asp:DropDownList>
                <asp:TextBox ID="txtHaving" runat="server" Text="&gt;0" />
                <asp:TextBox ID="TextBox7" runat="server" />
                <asp:CheckBox ID="chkOrderBy" runat="server" Text="Order by Total" />
                <asp:DropDownList ID="ddlTransfer" runat="server">
                    <asp:ListItem Value="0">All</asp:ListItem>
                    <asp:ListItem Value="1">True</asp:ListItem>
                    <asp:ListItem Value="2">False</asp:ListItem>
                </asp:DropDownList>
                <asp:DropDownList ID="ddlActive" runat="server">
                    <asp:ListItem Value="0">All</asp:ListItem>
                    <asp:ListItem Value="1">True</asp:ListItem>
                    <asp:ListItem Value="2">False</asp:ListItem>
                </asp:DropDownList>
                <asp:CheckBox ID="chkAdditionalDetails" runat="server" Text="Sales Additional Details" />
                <asp:CheckBox ID="chkIncludeDateValidation" runat="server" Text="Include Validation" AutoPostBack="true" OnCheckedChanged="chkIncludeDateValidation_CheckedChanged" />
                <asp:CheckBox ID="chkIncludePromotion" runat="server" Text="Include Promotion" />
                <asp:Panel ID="PanelOutputIn" runat="server" Visible="false">
                    <asp:DropDownList ID="ddlValueQty" runat="server" />
                </asp:Panel>
                <asp:Button ID="btnGenrate" runat="server" Text="Generate" OnClick="btnGenrate_Click" />
                <asp:DropDownList ID="ddlExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlExport_SelectedIndexChanged">
                    <asp:ListItem Value="1">Export</asp:ListItem>
                    <asp:ListItem Value="2">Export To Excel</asp:ListItem>
                    <asp:ListItem Value="3">Export To CSV</asp:ListItem>
                </asp:DropDownList>
                <asp:Button ID="btnSaveFavCriteria" runat="server" Text="Save Favourite" Visible="false" OnClick="btnSaveFavCriteria_Click" />
                <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
                <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
            </asp:View>
            <asp:View ID="vwReport" runat="server">
                <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
                <iframe id="ifurl" name="ifurl" src="about:blank"></iframe>
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
