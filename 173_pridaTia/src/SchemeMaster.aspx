<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="pridaTia.SchemeMaster" Title="Scheme Master" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script type="text/javascript">
        function ItemSelected(sender, e) { document.getElementById('<%= hdfItemid.ClientID %>').value = e.get_value(); }
    </script>
    <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
    <asp:Label ID="lblMsg" runat="server" />
    Scheme Name <asp:TextBox ID="txtSchemeName" runat="server" />
    Date <asp:TextBox ID="lblFromDt" runat="server" />
    <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="lblFromDt" Format="dd-MMM-yyyy" />
    <asp:Label ID="lblLicenceType" runat="server" />
    <asp:DropDownList ID="ddlLicenceType" runat="server" />
    <asp:Label ID="lblItem" runat="server" />
    <asp:TextBox ID="txtItemCode" runat="server" />
    <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtItemCode" ServicePath="Customer_history.asmx" ServiceMethod="GetItemname" UseContextKey="true" MinimumPrefixLength="1" OnClientItemSelected="ItemSelected" />
    <asp:HiddenField ID="hdfItemid" runat="server" />
    <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtItemCode" />
    <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" Enabled="false" OnClientClick="window.open('ViewAreaTreeImage.aspx?parentName=SchemeMaster&Id=&AreaId=' + encodeURIComponent(document.getElementById('txtAreaID').value), 'ViewAreaTreeImage', 'status=no,width=490,height=610,left=230,top=80'); return false;" />
    <asp:TextBox ID="txtAreaName" runat="server" ClientIDMode="Static" />
    <asp:TextBox ID="txtAreaID" runat="server" ClientIDMode="Static" style="display:none" />
    <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
    <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
    <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" OnClick="btnSelectedRecord_Click" />
    <a href="#" onclick="window.open('<%= ViewState["SchemeDet_Url"] %>', 'SchemeDetails', 'width=1010,height=710,scrollbars=yes'); return false;">Add</a>
    <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" OnClick="Export_Click" />
    <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" OnClick="Text_Click" />
    <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgScheme" OnCommand="dgLeftNav_Command" />
    <asp:DataGrid ID="dgScheme" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false" OnItemDataBound="dgScheme_ItemDataBound" OnPageIndexChanged="dgScheme_PageIndexChanged">
        <Columns>
            <asp:BoundColumn DataField="Id" />
            <asp:TemplateColumn HeaderText="Scheme">
                <ItemTemplate><a href="#" onclick="window.open('<%# ViewState["SchemeDet_Url"] %><%# Eval("Id") %>', 'SchemeDetails', 'width=1010,height=710,scrollbars=yes'); return false;"><%# Eval("Name") %></a></ItemTemplate>
            </asp:TemplateColumn>
            <asp:BoundColumn DataField="FromDate" HeaderText="From Date" />
            <asp:BoundColumn DataField="ToDate" HeaderText="To Date" />
        </Columns>
    </asp:DataGrid>
    <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgScheme" OnCommand="dgCenterNav_Command" />
    <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgScheme" OnCommand="dgRightNav_Command" />
</asp:Content>
