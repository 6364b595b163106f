<%@ Page Language="C#" AutoEventWireup="true" Inherits="TargetVsAchievement" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Target Vs Achievement</title>
    <script type="text/javascript">
        function popupCalender() { document.getElementById('lblFromDt').focus(); }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:MultiView ID="mvTrVsAc" runat="server" ActiveViewIndex="0" OnActiveViewChanged="mvTrVsAc_ActiveViewChanged">
            <asp:View ID="View1" runat="server">
                <asp:UpdatePanel ID="UpError" runat="server">
                    <ContentTemplate>
                        <asp:Label ID="lblDateMessage" runat="server" />
                    </ContentTemplate>
                </asp:UpdatePanel>
                <asp:UpdatePanel ID="uplTVARowCol" runat="server">
                    <ContentTemplate>
                        <asp:Label ID="lblSelectControl" runat="server" Text="Select Control" />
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
                    </ContentTemplate>
                </asp:UpdatePanel>
                <asp:UpdatePanel ID="uplTVADate" runat="server">
                    <ContentTemplate>
                        <asp:Label ID="lblPeriod" runat="server" Text="Period :" />
                        <asp:DropDownList ID="cmbOption" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbOption_SelectedIndexChanged">
                            <asp:ListItem>Current Month</asp:ListItem>
                            <asp:ListItem>Current Financial Year To Date</asp:ListItem>
                            <asp:ListItem>Previous Month</asp:ListItem>
                            <asp:ListItem>Previous Financial Year</asp:ListItem>
                            <asp:ListItem>Last N Days</asp:ListItem>
                            <asp:ListItem>Current Week</asp:ListItem>
                            <asp:ListItem>Last Week</asp:ListItem>
                            <asp:ListItem>From Date - To Date</asp:ListItem>
                        </asp:DropDownList>
                        <asp:Label ID="lblNDays" runat="server" Text="N Days :" Visible="false" />
                        <asp:TextBox ID="txtNDays" runat="server" Visible="false" AutoPostBack="true" OnTextChanged="txtNDays_TextChanged" />
                        <asp:Label ID="lblFrom" runat="server" Text="From :" />
                        <asp:TextBox ID="lblFromDt" runat="server" Enabled="false" />
                        <asp:Label ID="lblTo" runat="server" Text="To :" />
                        <asp:TextBox ID="lblToDt" runat="server" Enabled="false" />
                        <cc1:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="lblFromDt" Format="dd-MMM-yyyy" />
                        <cc1:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="lblToDt" Format="dd-MMM-yyyy" />
                    </ContentTemplate>
                </asp:UpdatePanel>
                <asp:UpdatePanel ID="UpTarget" runat="server">
                    <ContentTemplate>
                        <asp:Label ID="lblTargetOf" runat="server" Text="Target Of :" />
                        <asp:RadioButtonList ID="rdoTarget" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rdoTarget_SelectedIndexChanged">
                            <asp:ListItem Value="CUSTOMER" Selected="True">Customer</asp:ListItem>
                            <asp:ListItem Value="DISTRIBUTOR">Distributor</asp:ListItem>
                            <asp:ListItem Value="SALESMAN">Salesman</asp:ListItem>
                        </asp:RadioButtonList>
                        <asp:RadioButtonList ID="rbTargetSelect" runat="server" RepeatDirection="Horizontal" Visible="false">
                            <asp:ListItem Value="0" Selected="True">As Salesman Target</asp:ListItem>
                            <asp:ListItem Value="1">As Customer Target</asp:ListItem>
                        </asp:RadioButtonList>
                    </ContentTemplate>
                </asp:UpdatePanel>
                <asp:Label ID="lblDetailAs" runat="server" Text="Details As :" />
                <asp:RadioButtonList ID="rdoRowCol" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Value="0">Rows</asp:ListItem>
                    <asp:ListItem Value="1" Selected="True">Columns</asp:ListItem>
                </asp:RadioButtonList>
                <asp:UpdatePanel ID="uplTVACriteria" runat="server">
                    <ContentTemplate>
                        <asp:Label ID="lblCriteria" runat="server" Text="Filter :" />
                        <asp:DropDownList ID="ddlCriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCriteria_SelectedIndexChanged" />
                        <asp:Label ID="lblValue" runat="server" Text="Value :" />
                        <asp:DropDownList ID="ddlValue" runat="server" />
                        <asp:Button ID="btnAddCriteria" runat="server" Text="Add Filter" OnClick="btnAddCriteria_Click" />
                        <asp:ListBox ID="lstCriteria" runat="server" />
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
                <script type="text/javascript">
                    function seturl() { document.getElementById('ifurl').src = 'Test.aspx?ID=<%= Session["frurl"] %>'; }
                </script>
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
