<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.TargetMaster" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Target Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblMsg" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        Target Name <asp:TextBox ID="txtTargetName" runat="server" />
        Area <asp:TextBox ID="txtAreaID" runat="server" />
        From <asp:TextBox ID="txtFromDt" runat="server" />
        To <asp:TextBox ID="txtToDt" runat="server" />
        <asp:DropDownList ID="ddlDistributionLevel" runat="server">
            <asp:ListItem Value="0">Select Distribution Level</asp:ListItem>
            <asp:ListItem Value="1">Primary</asp:ListItem>
            <asp:ListItem Value="2">Secondary</asp:ListItem>
            <asp:ListItem Value="3">Tertiary</asp:ListItem>
        </asp:DropDownList>
        <asp:DropDownList ID="ddlTargetOf" runat="server" />
        <asp:DropDownList ID="ddlClassification" runat="server" />
        <asp:DropDownList ID="ddlUOM" runat="server" />
        <asp:DropDownList ID="ddlTargetType" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Record" Visible="false" OnClick="btnSelectedRecord_Click" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" OnClick="Export_Click" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" OnClick="Text_Click" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgTarget" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgTarget" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false" OnItemCommand="dgTarget_ItemCommand" OnPageIndexChanged="dgTarget_PageIndexChanged">
            <Columns>
                <asp:TemplateColumn HeaderText="Target">
                    <ItemTemplate><asp:LinkButton ID="lnkTarget" runat="server" CommandArgument='<%# Eval("ID") %>' Text='<%# Eval("Name") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="distributionLevel" HeaderText="Distribution Level" />
                <asp:BoundColumn DataField="classification" HeaderText="Classification" />
                <asp:BoundColumn DataField="FromDate" HeaderText="From Date" />
                <asp:BoundColumn DataField="ToDate" HeaderText="To Date" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgTarget" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgTarget" OnCommand="dgRightNav_Command" />
    </form>
</body>
</html>
