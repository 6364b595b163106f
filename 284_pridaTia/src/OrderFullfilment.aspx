<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.OrderFullfilment" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Order Fullfilment</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <script type="text/javascript">
            function seturl() { document.getElementById('ifurl').src = 'Test.aspx?ID=<%= Session["frurl"] %>'; }
            function popupCalender() { }
        </script>
        <asp:MultiView ID="mvStnsls" runat="server" ActiveViewIndex="0" OnActiveViewChanged="mvStnsls_ActiveViewChanged">
            <asp:View ID="View1" runat="server">
                <asp:UpdatePanel ID="UpError" runat="server">
                    <ContentTemplate><asp:Label ID="lblDateMessage" runat="server" /></ContentTemplate>
                </asp:UpdatePanel>
                <asp:UpdatePanel ID="uplStk_slsRow" runat="server">
                    <ContentTemplate>
                        <asp:Label ID="lblSelectControl" runat="server" Text="Select Control" />
                        <asp:ListBox ID="lstGroup" runat="server" />
                        <asp:Button ID="btnAddRows" runat="server" Text="Rows &gt;" OnClick="btnAddRows_Click" />
                        <asp:Button ID="btnRemoveRow" runat="server" Text="&lt; Row" OnClick="btnRemoveRow_Click" />
                        <asp:ListBox ID="lstRows" runat="server" />
                        <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
                        <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
                    </ContentTemplate>
                </asp:UpdatePanel>
                <asp:UpdatePanel ID="stk_slsDate" runat="server">
                    <ContentTemplate>
                        <asp:Label ID="lblPeriod" runat="server" Text="Period" />
                        <asp:DropDownList ID="cmbOption" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbOption_SelectedIndexChanged">
                            <asp:ListItem>Current Month</asp:ListItem>
                            <asp:ListItem>Current Year</asp:ListItem>
                            <asp:ListItem>Last Month</asp:ListItem>
                            <asp:ListItem>Last Year</asp:ListItem>
                            <asp:ListItem>Other</asp:ListItem>
                        </asp:DropDownList>
                        <asp:Label ID="lblNDays" runat="server" Text="N Days" Visible="false" />
                        <asp:TextBox ID="txtNDays" runat="server" Visible="false" AutoPostBack="true" OnTextChanged="txtNDays_TextChanged" />
                        <asp:Label ID="lblFrom" runat="server" Text="From" />
                        <asp:TextBox ID="txtFromDate" runat="server" />
                        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
                        <asp:Label ID="lblTo" runat="server" Text="To" />
                        <asp:TextBox ID="txtToDate" runat="server" />
                        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
                    </ContentTemplate>
                </asp:UpdatePanel>
                <asp:CheckBox ID="chkMonthwiseSplit" runat="server" Text="Monthwise Split" />
                <asp:CheckBox ID="chkDispatchDate" runat="server" Text="Dispatch Date" />
                <asp:Panel ID="PanelOutputIn" runat="server">
                    <asp:Label ID="lblOutputIn" runat="server" Text="Output In" />
                    <asp:DropDownList ID="ddlValueQty" runat="server" OnSelectedIndexChanged="ddlValueQty_SelectedIndexChanged" />
                </asp:Panel>
                <asp:UpdatePanel ID="uplstk_slsCriteria" runat="server">
                    <ContentTemplate>
                        <asp:Label ID="lblCriteria" runat="server" Text="Criteria" />
                        <asp:DropDownList ID="ddlCriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCriteria_SelectedIndexChanged" />
                        <asp:Label ID="lblValue" runat="server" Text="Value" />
                        <asp:DropDownList ID="ddlValue" runat="server" />
                        <asp:TextBox ID="txtAreaName" runat="server" />
                        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
                        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Select Area" />
                        <asp:Button ID="btnAddCriteria" runat="server" Text="Add Filter" OnClick="btnAddCriteria_Click" />
                        <asp:ListBox ID="lstValue" runat="server" />
                        <asp:Button ID="btnRemoveCriteria" runat="server" Text="Remove Filter" OnClick="btnRemoveCriteria_Click" />
                    </ContentTemplate>
                </asp:UpdatePanel>
                <asp:Button ID="btnGenrate" runat="server" Text="Generate" OnClick="btnGenrate_Click" />
                <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" OnClick="btnExportExcel_Click" />
                <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
            </asp:View>
            <asp:View ID="View2" runat="server">
                <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
                <iframe id="ifurl" name="ifurl" src="about:blank"></iframe>
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
