<%@ Page Language="C#" AutoEventWireup="false" Inherits="ItemLink" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Item Link</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblState" runat="server" Text="State : " />
        <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
        <asp:Label ID="lblArea" runat="server" Text="Area" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:Button ID="btnGetAreaTree" runat="server" Text="..." OnClick="btnGetAreaTree_Click" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbDistributor_SelectedIndexChanged1" />
        <asp:Label ID="lblSearchFor" runat="server" Text="Search For" />
        <asp:RadioButtonList ID="rbnType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rbnType_SelectedIndexChanged">
            <asp:ListItem Value="New" Selected="True">New Item</asp:ListItem>
            <asp:ListItem Value="Linked">Linked Item</asp:ListItem>
        </asp:RadioButtonList>
        <asp:HiddenField ID="HiddenField1" runat="server" OnValueChanged="HiddenField1_ValueChanged" />
        <asp:DropDownList ID="cmbCustomer" runat="server" Visible="false" />
        <asp:DropDownList ID="cmbOption" runat="server" Visible="false" />
        <asp:CheckBox ID="chkHasSales" runat="server" Text="Has Sales" />
        <asp:Label ID="lblICode" runat="server" />
        <asp:TextBox ID="txtCode" runat="server" />
        <asp:Label ID="lblItems" runat="server" />
        <asp:TextBox ID="txtItemCode" runat="server" />
        <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtItemCode" ServiceMethod="GetItemName" MinimumPrefixLength="3" UseContextKey="true" />
        <asp:HiddenField ID="hdfItemid" runat="server" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtItemCode" />
        <asp:Label ID="lblDivision" runat="server" Text="Division" />
        <asp:DropDownList ID="ddlDivision" runat="server" OnSelectedIndexChanged="ddlDivision_SelectedIndexChanged" />
        <asp:UpdatePanel ID="UplCustlink" runat="server">
            <ContentTemplate>
                <asp:Button ID="btSearch" runat="server" Text="Search" />
                <asp:Button ID="btReset" runat="server" Text="Reset" />
                <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
                <asp:Button ID="BtnExportToCsv" runat="server" Text="Export To CSV" Enabled="false" OnClick="BtnExportToCsv_Click" />
                <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Records" Visible="false" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Label ID="errLbl" runat="server" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgItemLink" />
            <asp:DataGrid ID="dgItemLink" runat="server" AutoGenerateColumns="false" OnItemDataBound="dgReport_ItemDataBound">
                <Columns>
                    <asp:BoundColumn DataField="ID" HeaderText="Id" />
                    <asp:BoundColumn DataField="contactperson" HeaderText="Distributor Name" />
                    <asp:BoundColumn DataField="Code" HeaderText="Item Code" />
                    <asp:BoundColumn DataField="Name" HeaderText="Item Name" />
                    <asp:BoundColumn DataField="Item" HeaderText="Linked Item" />
                    <asp:TemplateColumn><ItemTemplate><a href="#" onclick="window.open('NewItemLink.aspx?UniqueItemID=<%# Eval("ID") %>&amp;TableName=ITEMLINK&amp;module=<%# rbnType.SelectedValue %>&amp;uid=<%# Session["LoginId"] %>','NewItemLink','width=800,height=500,scrollbars=yes');return false;">Change</a></ItemTemplate></asp:TemplateColumn>
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgItemLink" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgItemLink" />
        </div>
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:TextBox ID="txtAreaID" runat="server" />
    </form>
</body>
</html>
