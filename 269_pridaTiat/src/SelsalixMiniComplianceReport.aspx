<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTiat.SelsalixMiniComplianceReport" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Compliance Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblLoginUserName" runat="server" />
        <asp:Label ID="lblManagerName" runat="server" />
        <asp:Label ID="lblExecutive" runat="server" />
        <asp:DropDownList ID="ddlExecutive" runat="server" />
        <asp:Label ID="lblIncludeChildren" runat="server" Text="Include Children" />
        <asp:CheckBox ID="chkIncludeChildren" runat="server" />
        <asp:Label ID="lblDate" runat="server" Text="From" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderFrom" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblToDate" runat="server" Text="To" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderTo" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" OnClick="btnExcel_Click" />
        <asp:Button ID="lnkBtnFavoutrite" runat="server" Text="Add To Favourite" OnClick="lnkBtnFavoutrite_Click" />
        <asp:Label ID="lblError" runat="server" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReport" OnCommand="dgLeftNav_Command" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReport" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReport" OnCommand="dgRightNav_Command" />
        <asp:DataGrid ID="dgReport" runat="server" AllowPaging="true" PageSize="20" OnItemDataBound="dgReport_ItemDataBound" OnItemCommand="dgReport_ItemCommand">
            <Columns>
                <asp:TemplateColumn>
                    <ItemTemplate><asp:ImageButton ID="imgOrder" runat="server" CommandName="goto" AlternateText="Images" /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
    </form>
</body>
</html>
