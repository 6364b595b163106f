<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.SupplierLink" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Supplier Link</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        <asp:Label ID="lblSupplier" runat="server" Text="Supplier :" />
        <asp:DropDownList ID="cmbSupplier" runat="server" AutoPostBack="true" />
        <asp:Label ID="lblOptions" runat="server" Text="Options" />
        <asp:RadioButtonList ID="rbnType" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rbnType_SelectedIndexChanged">
            <asp:ListItem Value="New" Selected="True">New</asp:ListItem>
            <asp:ListItem Value="Linked">Linked</asp:ListItem>
        </asp:RadioButtonList>
        <asp:CheckBox ID="chkHasSales" runat="server" Text="Has Purchases" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" Visible="false" OnClick="Export_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Records" Visible="false" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgSupplierLink" />
            <asp:DataGrid ID="dgSupplierLink" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
                <Columns>
                    <asp:TemplateColumn HeaderText="Code">
                        <ItemTemplate><asp:LinkButton ID="Linkbutton1" runat="server" CommandName="Edit" Text='<%# Eval("Code") %>' CommandArgument='<%# Eval("SupplierId") %>' /></ItemTemplate>
                    </asp:TemplateColumn>
                    <asp:BoundColumn DataField="Distributor" />
                    <asp:BoundColumn DataField="Name" HeaderText="Name" />
                    <asp:BoundColumn DataField="Area" HeaderText="Area" />
                    <asp:BoundColumn DataField="LicenceType" />
                    <asp:BoundColumn DataField="LicenceNo" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgSupplierLink" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgSupplierLink" />
        </div>
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
