<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.SelsalixMiniOrderBookedReport" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Order Booked Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblLoginUserName" runat="server" Visible="false" />
        <asp:Label ID="lblManagerName" runat="server" Visible="false" />
        <asp:DropDownList ID="ddlReport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlReport_SelectedIndexChanged">
            <asp:ListItem Value="0" Text="Select Report" />
            <asp:ListItem Value="1" Text="Productive Call Details" />
            <asp:ListItem Value="2" Text="Sku wise Sales" />
            <asp:ListItem Value="3" Text="Partywise Sales" />
            <asp:ListItem Value="4" Text="Login Details" />
            <asp:ListItem Value="5" Text="Areawise Sales" />
            <asp:ListItem Value="7" Text="DistributorWise Sales" />
            <asp:ListItem Value="8" Text="DSR Summury" />
            <asp:ListItem Value="9" Text="Attendance" />
            <asp:ListItem Value="10" Text="DSR Report" />
        </asp:DropDownList>
        <asp:Label ID="lblReport" runat="server" Text="Report :" />
        <asp:Label ID="lblBranch" runat="server" Text="Branch :" />
        <asp:DropDownList ID="ddlBranch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBranch_SelectedIndexChanged" />
        <asp:Label ID="lblExecutive" runat="server" Text="Salesman :" />
        <asp:DropDownList ID="ddlExecutive" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlExecutive_SelectedIndexChanged" />
        <asp:Label ID="lblRoute" runat="server" Text="Route :" Visible="false" />
        <asp:DropDownList ID="ddlRoute" runat="server" Visible="false" />
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor :" Visible="false" />
        <asp:DropDownList ID="ddlDistributor" runat="server" Visible="false" />
        <asp:Label ID="lblDate" runat="server" Text="From Date :" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderFrom" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date :" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderTo" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <div id="SalesDiv1" runat="server" visible="false">
            <asp:Label ID="lblDivision" runat="server" Text="Division :" />
            <asp:DropDownList ID="ddlDivision" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDivision_SelectedIndexChanged" />
            <asp:Label ID="lblBrand" runat="server" Text="Brand :" />
            <asp:DropDownList ID="ddlBrand" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBrand_SelectedIndexChanged" />
        </div>
        <div id="SalesDiv2" runat="server" visible="false">
            <asp:Label ID="lblItemGrp" runat="server" Text="Item group :" />
            <asp:DropDownList ID="ddlItemGroup" runat="server" />
        </div>
        <asp:Label ID="lblQc" runat="server" Text="Quantity in :" Visible="false" />
        <asp:DropDownList ID="ddlQuantityC" runat="server" Visible="false">
            <asp:ListItem Value="" Text="Select" />
            <asp:ListItem Value="Cases" Text="Cases" />
            <asp:ListItem Value="Units" Text="Units" />
        </asp:DropDownList>
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" OnClick="btnExcel_Click" />
        <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add to Favourite" OnClick="lnkBtnFavoutrite_Click" />
        <asp:Label ID="lblError" runat="server" />
        <asp:DataGrid ID="dgReport" runat="server" AllowPaging="true" PageSize="20" OnItemDataBound="dgReport_ItemDataBound" OnItemCommand="dgReport_ItemCommand">
            <PagerStyle Visible="false" />
            <Columns>
                <asp:TemplateColumn>
                    <ItemTemplate><asp:ImageButton ID="imgGoto" runat="server" AlternateText="Images" CommandName="goto" CommandArgument='<%# ((System.Data.DataRowView)Container.DataItem)[0] %>' /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReport" OnCommand="dgLeftNav_Command" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReport" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReport" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
