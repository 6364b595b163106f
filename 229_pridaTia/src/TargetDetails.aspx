<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.TargetDetails" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Target Details</title>
    <script type="text/javascript">
        function GetDataTableLength() { return true; }
        function GetClassification() { return true; }
        function Validate() { return true; }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:Label ID="lblDateMessage1" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        Name <asp:TextBox ID="txtName" runat="server" />
        <asp:RequiredFieldValidator ID="rfvName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter Name" Text="*" />
        <asp:DropDownList ID="ddlDistributionLevel" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributionLevel_SelectedIndexChanged">
            <asp:ListItem Value="0">Select Distribution Level</asp:ListItem>
            <asp:ListItem Value="1">Primary</asp:ListItem>
            <asp:ListItem Value="2">Secondary</asp:ListItem>
            <asp:ListItem Value="3">Tertiary</asp:ListItem>
        </asp:DropDownList>
        <asp:DropDownList ID="ddlTargetOf" runat="server" />
        <asp:DropDownList ID="ddlClassification" runat="server" OnSelectedIndexChanged="ddlClassification_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlUOM" runat="server" />
        <asp:DropDownList ID="ddlTargetType" runat="server" />
        <asp:RadioButtonList ID="rbtlPeriodType" runat="server" OnSelectedIndexChanged="rbtlPeriodType_SelectedIndexChanged">
            <asp:ListItem Value="0" Selected="True">Month Wise</asp:ListItem>
            <asp:ListItem Value="1">Whole Period</asp:ListItem>
        </asp:RadioButtonList>
        From <asp:TextBox ID="txtFromDt" runat="server" />
        To <asp:TextBox ID="txtToDt" runat="server" />
        <asp:RadioButtonList ID="rbtlFilterApp" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rbtlFilterApp_SelectedIndexChanged">
            <asp:ListItem Value="1">Yes</asp:ListItem>
            <asp:ListItem Value="0" Selected="True">No</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Panel ID="UplCriteria" runat="server">
            <asp:DropDownList ID="ddlCriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCriteria_SelectedIndexChanged" />
            <asp:DropDownList ID="ddlValue" runat="server" />
            <asp:TextBox ID="txtAreaName" runat="server" />
            <asp:TextBox ID="txtAreaID" runat="server" />
            <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClick="btnAddArea_Click1" />
            <asp:TextBox ID="txt_customer" runat="server" />
            <asp:HiddenField ID="hdfCustomerid" runat="server" />
            <asp:Button ID="btnAddIncludeCriteria" runat="server" Text="Include" CausesValidation="false" OnClick="btnAddIncludeCriteria_Click" />
            <asp:Button ID="btnRemoveIncludeCriteria" runat="server" Text="Remove" CausesValidation="false" OnClick="btnRemoveIncludeCriteria_Click" />
            <asp:ListBox ID="lstIncludeCriteria" runat="server" />
            <asp:Button ID="btnAddExcludeCriteria" runat="server" Text="Exclude" CausesValidation="false" OnClick="btnAddExcludeCriteria_Click" />
            <asp:Button ID="btnRemoveExcludeCriteria" runat="server" Text="Remove" CausesValidation="false" OnClick="btnRemoveExcludeCriteria_Click" />
            <asp:ListBox ID="lstExcludeCriteria" runat="server" />
        </asp:Panel>
        <asp:DropDownList ID="ddlOutputColumns" runat="server" />
        <asp:Button ID="btnAddOutputColumns" runat="server" Text="Add Column" CausesValidation="false" OnClick="btnAddOutputColumns_Click" />
        <asp:TextBox ID="txtOutputColumns" runat="server" />
        <asp:TextBox ID="txtOutputColumnsName" runat="server" />
        <asp:Button ID="btnFillTarget" runat="server" Text="Fill Target" CausesValidation="false" OnClick="btnFillTarget_Click" />
        <asp:Button ID="btnClearTarget" runat="server" Text="Clear Target" CausesValidation="false" OnClick="btnClearTarget_Click" />
        <asp:Button ID="btnRefreshTarget" runat="server" Text="Refresh" CausesValidation="false" OnClick="btnRefreshTarget_Click" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgTargetDetails" OnCommand="DataGridNavigator1_Command" />
        <asp:DataGrid ID="dgTargetDetails" runat="server" EnableViewState="false" AutoGenerateColumns="false" PagerStyle-Visible="false" OnItemCommand="dgTargetDetails_ItemCommand">
            <Columns>
                <asp:TemplateColumn HeaderText="Name">
                    <ItemTemplate><asp:LinkButton ID="lnkName" runat="server" CausesValidation="false" CommandName='<%# Eval("Name") %>' CommandArgument='<%# Eval("BrandId") %>' Text='<%# Eval("Name") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Total" HeaderText="Total" />
                <asp:BoundColumn DataField="Month01" />
                <asp:BoundColumn DataField="Month02" />
                <asp:BoundColumn DataField="Month03" />
                <asp:BoundColumn DataField="Month04" />
                <asp:BoundColumn DataField="Month05" />
                <asp:BoundColumn DataField="Month06" />
                <asp:BoundColumn DataField="Month07" />
                <asp:BoundColumn DataField="Month08" />
                <asp:BoundColumn DataField="Month09" />
                <asp:BoundColumn DataField="Month10" />
                <asp:BoundColumn DataField="Month11" />
                <asp:BoundColumn DataField="Month12" />
                <asp:BoundColumn DataField="BrandId" Visible="false" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgTargetDetails" OnCommand="DataGridNavigator2_Command" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgTargetDetails" OnCommand="DataGridNavigator3_Command" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" CausesValidation="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" />
        <asp:Button ID="Button1" runat="server" Text="Close" CausesValidation="false" OnClick="Button1_Click" />
    </form>
</body>
</html>
