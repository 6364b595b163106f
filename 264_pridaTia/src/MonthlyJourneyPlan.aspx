<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.MonthlyJourneyPlan" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Monthly Journey Plan</title>
    <script type="text/javascript">
        function openModal() { document.getElementById('myModal').style.display = 'block'; }
        function closeModal() { document.getElementById('myModal').style.display = 'none'; }
        function openModal1() { document.getElementById('myModal1').style.display = 'block'; }
        // The route search reads the chosen route's id (addButton_Click lists that route's retailers).
        function searchItemSelected(sender, e) { document.getElementById('hdfid').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <div id="divFilter" runat="server">
            <asp:Label ID="lblExecutive" runat="server" Text="Executive" />
            <asp:DropDownList ID="ddlExecutive" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlExecutive_SelectedIndexChanged" />
            <asp:Label ID="lblMonthYear" runat="server" Text="Month" />
            <asp:DropDownList ID="ddlMonthYear" runat="server" />
            <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="goButton_Click" />
        </div>
        <asp:Label ID="Label1" runat="server" />
        <asp:Calendar ID="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" OnDayRender="Calendar1_DayRender" />
        <div id="myModal" style="display:none">
            <asp:Label ID="myModalLabel" runat="server" />
            <asp:UpdatePanel ID="UplSearch" runat="server">
                <ContentTemplate>
                    <asp:RadioButtonList ID="rblResult" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="RadioButtonChanged">
                        <asp:ListItem Value="0" Text="Distributor / Retailer" Selected="True" />
                        <asp:ListItem Value="1" Text="Route" />
                    </asp:RadioButtonList>
                    <asp:TextBox ID="txtSearch" runat="server" />
                    <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtSearch" ServicePath="Customer_history.asmx" ServiceMethod="GetDistAndCustName" UseContextKey="true" MinimumPrefixLength="3" OnClientItemSelected="searchItemSelected" />
                    <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtSearch" WatermarkText="Distributor / Retailer" />
                    <asp:HiddenField ID="hdfid" runat="server" />
                    <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="addButton_Click" />
                    <asp:ListBox ID="lstDist" runat="server" SelectionMode="Multiple" />
                    <asp:Button ID="btnRemove" runat="server" Text="Remove" OnClick="removeButton_Click" />
                    <asp:Label ID="lblMessage" runat="server" />
                </ContentTemplate>
            </asp:UpdatePanel>
            <asp:UpdatePanel ID="UplRowCol" runat="server">
                <ContentTemplate>
                    <asp:ListBox ID="lstOtherFields" runat="server" SelectionMode="Multiple" />
                    <asp:ListBox ID="otherFields" runat="server" />
                </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Button ID="btnAddNew" runat="server" Text="New Other Work" OnClick="addNewButton_Click" />
            <asp:Button ID="btnClose" runat="server" Text="Close" OnClick="CloseButton_Click" />
            <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="SaveButton_Click" />
        </div>
        <div id="myModal1" style="display:none">
            <asp:Label ID="Label2" runat="server" Text="Other Work" />
            <asp:UpdatePanel ID="UpdatePanel1" runat="server">
                <ContentTemplate>
                    <asp:Label ID="lblName" runat="server" Text="Name" />
                    <asp:TextBox ID="txtName" runat="server" />
                    <asp:Label ID="lblAlias" runat="server" Text="Alias" />
                    <asp:TextBox ID="txtAlias" runat="server" />
                </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Button ID="btnClose1" runat="server" Text="Close" OnClick="CloseButton_Click1" />
            <asp:Button ID="btnSave1" runat="server" Text="Save" OnClick="SaveButton_Click1" />
        </div>
    </form>
</body>
</html>
