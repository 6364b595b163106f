<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.CompanyPurchasesItemLink" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Company Purchases Item Link</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:RadioButtonList ID="rbnType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rbnType_SelectedIndexChanged">
            <asp:ListItem Value="New" Selected="True">New</asp:ListItem>
            <asp:ListItem Value="Linked">Linked</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Label ID="lblBranch" runat="server" Text="Branch :" />
        <asp:DropDownList ID="ddlBranch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBranch_SelectedIndexChanged" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblICode" runat="server" />
        <asp:TextBox ID="txtCode" runat="server" />
        <asp:Label ID="lblErpCode" runat="server" Text="ERP Code :" />
        <asp:TextBox ID="txtErpCode" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgCompItemLink" />
            <asp:DataGrid ID="dgCompItemLink" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
                <Columns>
                    <asp:BoundColumn DataField="ERPCode" HeaderText="ERP Code" />
                    <asp:BoundColumn DataField="ItemName" />
                    <asp:BoundColumn DataField="ItemCode" />
                    <asp:BoundColumn DataField="InsertedDate" HeaderText="Linked On" />
                    <asp:BoundColumn DataField="DistributorName" />
                    <asp:BoundColumn DataField="MasterName" HeaderText="Master Name" />
                    <asp:BoundColumn DataField="MasterAlias" HeaderText="Master Alias" />
                    <asp:TemplateColumn>
                        <ItemTemplate>
                            <asp:HyperLink ID="lnkLink" runat="server" Text="Link" Target="_blank" NavigateUrl='<%# "CompanyItemLink.aspx?UniqueItemID=" + HttpUtility.UrlEncode(Convert.ToString(Eval("ItemCode"))) + "&ItemName=" + HttpUtility.UrlEncode(Convert.ToString(Eval("ItemName"))) + "&ERPCODE=" + HttpUtility.UrlEncode(Convert.ToString(Eval("ERPCode"))) %>' />
                        </ItemTemplate>
                    </asp:TemplateColumn>
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgCompItemLink" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgCompItemLink" />
        </div>
    </form>
</body>
</html>
