<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.TrackingDetails" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Tracking Details</title>
    <script type="text/javascript">
        function ShowComments(url) { window.open(url, '', 'status=no,scrollbars=1,width=600,height=400'); }
        function EnterComments(url) { window.open(url, '', 'status=no,scrollbars=1,width=600,height=400'); }
        function EditTracker(url) { window.open(url, '', 'status=no,scrollbars=1,width=800,height=600'); }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:DropDownList ID="ddlTrackerId" runat="server" />
        <asp:DropDownList ID="ddlFilter" runat="server">
            <asp:ListItem Value="" Text="Select Value" />
            <asp:ListItem Value="Today" Text="Today" />
            <asp:ListItem Value="Yesterday" Text="Yesterday" />
        </asp:DropDownList>
        <table id="tblDynamic" runat="server"></table>
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" Enabled="false" OnClick="btnAdd_Click" />
        <asp:Button ID="Export" runat="server" Text="Export" />
        <asp:Button ID="DefaultExport" runat="server" Text="Default Report" Visible="false" OnClick="DefaultExport_Click" />
        <asp:Label ID="lblMsg" runat="server" />
        <asp:Label ID="lblNote" runat="server" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="grdTracker" OnCommand="DataGridNavigator1_Command" />
        <asp:DataGrid ID="grdTracker" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false" OnItemDataBound="grdTracker_ItemDataBound">
            <Columns>
                <asp:TemplateColumn><ItemTemplate><asp:LinkButton ID="lnkEdit" runat="server" Text="Edit" CommandArgument='<%# Eval("ID") %>' OnCommand="Edit_Command" /></ItemTemplate></asp:TemplateColumn>
                <asp:TemplateColumn><ItemTemplate><asp:LinkButton ID="lnkdelete" runat="server" Text="Delete" CommandArgument='<%# Eval("ID") %>' OnCommand="Delete_Command" /></ItemTemplate></asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="grdTracker" OnCommand="DataGridNavigator2_Command" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="grdTracker" OnCommand="DataGridNavigator3_Command" />
    </form>
</body>
</html>
