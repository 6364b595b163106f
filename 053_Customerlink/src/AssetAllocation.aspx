<%@ Page Language="C#" AutoEventWireup="true" Inherits="AssetAllocation" %>
<!DOCTYPE html>
<html>
<head>
    <title>Asset Allocation</title>
    <script type="text/javascript">
        function UserSelected(source, e) { document.getElementById('hdfUserId').value = e.get_value(); }
        function DeAllocateUserSelected(source, e) { document.getElementById('hdnDeAllocateUserId').value = e.get_value(); }
    </script>
</head>
<body>
    <form id="frmIssueAllocation" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="hidtab" runat="server" Value="1" />
        <asp:Button ID="btnAllocation" runat="server" Text="Allocation" OnClick="btnAllocation_Click" />
        <asp:Button ID="btnDeAllocation" runat="server" Text="De-Allocation" OnClick="btnDeAllocation_Click" />
        <div id="idAllocation" runat="server">
            Asset Type <asp:DropDownList ID="ddlAssetType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlAssetType_SelectedIndexChanged" />
            <asp:Button ID="btnGetAsset" runat="server" Text="Get Assets" OnClick="btnGetAsset_Click" />
            <asp:ListBox ID="chkAsset" runat="server" Visible="false" />
        </div>
        <div id="idAssetInfo" runat="server">
            <asp:GridView ID="gvAssetInfo" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="50" OnPageIndexChanging="gvAssetInfo_PageIndexChanging">
                <Columns>
                    <asp:TemplateField>
                        <HeaderTemplate><asp:CheckBox ID="IsSelectAll" runat="server" AutoPostBack="true" OnCheckedChanged="IsSelectAll_CheckedChanged" /></HeaderTemplate>
                        <ItemTemplate>
                            <asp:CheckBox ID="chkIsSelect" runat="server" />
                            <asp:HiddenField ID="hfId" runat="server" Value='<%# Eval("Id") %>' />
                        </ItemTemplate>
                    </asp:TemplateField>
                    <asp:BoundField DataField="Name" HeaderText="Asset" />
                </Columns>
            </asp:GridView>
        </div>
        <div id="idUser" runat="server">
            Allocate To <asp:DropDownList ID="ddlAllocationFor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlAllocationFor_SelectedIndexChanged" />
            <asp:TextBox ID="txtUser" runat="server" />
            <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtUser" UseContextKey="true" OnClientItemSelected="UserSelected" />
            <asp:HiddenField ID="hdfUserId" runat="server" />
            <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtUser" WatermarkText="User" />
            From <asp:TextBox ID="txtFromDate" runat="server" />
            <asp:CalendarExtender ID="CalendarExtenderFrom" runat="server" TargetControlID="txtFromDate" Format="dd/MMM/yyyy" />
            <asp:Button ID="btnAllocate" runat="server" Text="Allocate" OnClick="btnAllocate_Click" />
            <asp:Label ID="lblMessage" runat="server" />
        </div>
        <div id="idDeAllocation" runat="server" visible="false">
            User Type <asp:DropDownList ID="ddlUserType" runat="server" />
            <asp:TextBox ID="txtDeAllocateUser" runat="server" />
            <asp:AutoCompleteExtender ID="aceDeAllocateUser" runat="server" TargetControlID="txtDeAllocateUser" UseContextKey="true" OnClientItemSelected="DeAllocateUserSelected" />
            <asp:HiddenField ID="hdnDeAllocateUserId" runat="server" />
            <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender2" runat="server" TargetControlID="txtDeAllocateUser" WatermarkText="User" />
            <asp:ImageButton ID="btnCust_Search" runat="server" AlternateText="Search" OnClick="btnCust_Search_Click" />
            <asp:RadioButtonList ID="chkDeAllocationAsset" runat="server" />
            On <asp:TextBox ID="txtDeAllocatedDate" runat="server" />
            <asp:CalendarExtender ID="txtDeAllocatedDate_CalendarExtender" runat="server" TargetControlID="txtDeAllocatedDate" Format="dd/MMM/yyyy" />
            Remarks <asp:TextBox ID="txtRemarks" runat="server" />
            <asp:Button ID="btnDeAllocate" runat="server" Text="De-Allocate" OnClick="btnDeAllocate_Click" />
            <asp:Label ID="lblDeAllocateMessage" runat="server" />
        </div>
    </form>
</body>
</html>
