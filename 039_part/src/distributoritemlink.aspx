<%@ Page Language="C#" AutoEventWireup="false" Inherits="DistributorItemLink" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Distributor Item Link</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblDistName" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        <asp:Label ID="lblItem" runat="server" />
        <asp:DropDownList ID="cmbItem" runat="server" />
        <asp:Label ID="lblDistillery" runat="server" Text="Distillery :" />
        <asp:DropDownList ID="cmbDistillery" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgItem" />
            <asp:DataGrid ID="dgItem" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
                <Columns>
                    <asp:TemplateColumn HeaderText="Delete">
                        <ItemTemplate><asp:CheckBox ID="chkDelete" runat="server" /></ItemTemplate>
                    </asp:TemplateColumn>
                    <asp:TemplateColumn HeaderText="Sr. No.">
                        <ItemTemplate><%# Container.DataSetIndex + 1 %></ItemTemplate>
                    </asp:TemplateColumn>
                    <asp:BoundColumn DataField="distributor" HeaderText="Distributor" />
                    <asp:BoundColumn DataField="distillery" HeaderText="Distillery" />
                    <asp:BoundColumn DataField="Item" HeaderText="Item" />
                    <asp:BoundColumn DataField="DistributorId" Visible="false" />
                    <asp:BoundColumn DataField="distilleryid" Visible="false" />
                    <asp:BoundColumn DataField="ItemId" Visible="false" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgItem" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgItem" />
        </div>
        <asp:LinkButton ID="btnDelete" runat="server" Text="Delete" />
    </form>
</body>
</html>
