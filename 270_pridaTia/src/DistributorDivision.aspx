<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.DistributorDivision" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Division</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblDistributor" runat="server" /><asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblDivision" runat="server" /><asp:DropDownList ID="ddlDivision" runat="server" />
        <asp:Label ID="lblSalesman" runat="server" /><asp:DropDownList ID="ddlSalesman" runat="server" />
        <asp:Label ID="lblOption" runat="server" Text="Option :" /><asp:DropDownList ID="ddlOption" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click1" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" OnClick="Export_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Style="display: none" OnClick="btnSelectedRecord_Click" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgDistributorDivSalesman" OnCommand="DataGridNavigator1_Command1" />
            <asp:DataGrid ID="dgDistributorDivSalesman" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" PagerStyle-Visible="false">
                <Columns>
                    <asp:BoundColumn DataField="ERPCode" HeaderText="ERP Code" />
                    <asp:BoundColumn DataField="DistributorName" HeaderText="Distributor Name" />
                    <asp:BoundColumn DataField="Area" HeaderText="Area" />
                    <asp:BoundColumn DataField="Branch" HeaderText="Branch" />
                    <asp:BoundColumn DataField="DivisionName" HeaderText="Division" />
                    <asp:BoundColumn DataField="UserName" HeaderText="Salesman" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgDistributorDivSalesman" OnCommand="DataGridNavigator2_Command1" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgDistributorDivSalesman" OnCommand="DataGridNavigator3_Command2" />
        </div>
    </form>
</body>
</html>
