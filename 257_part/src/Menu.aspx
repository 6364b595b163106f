<%@ Page Language="C#" AutoEventWireup="true" Inherits="Menu" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Menu</title>
    <script type="text/javascript">
        function go(url) { window.location.href = url; }
        function imageClick(id, name) {
            document.getElementById('hdnMenuImageId').value = id;
            document.getElementById('hdnMenuImageName').value = name;
            document.getElementById('btn_MenuImage').click();
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblPageHeader" runat="server" />
        <div id="btnDiv" runat="server"></div>
        <input type="hidden" id="hdnMenuImageId" runat="server" />
        <input type="hidden" id="hdnMenuImageName" runat="server" />
        <asp:ImageButton ID="btn_MenuImage" runat="server" style="display:none" OnClick="DynamicButton_Click" />
        <asp:Panel ID="panelDashboard2" runat="server" Visible="false">
            From <asp:TextBox ID="txtFromDate" runat="server" />
            To <asp:TextBox ID="txtToDate" runat="server" />
            <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
            <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" OnClick="btnExportToExcel_Click" />
            <asp:Label ID="lblDashBoard2" runat="server" />
            <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDashBoard2" OnCommand="dgLeftNav_Command" />
            <asp:DataGrid ID="dgDashBoard2" runat="server" AllowPaging="true" PagerStyle-Visible="false" />
            <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDashBoard2" OnCommand="dgCenterNav_Command" />
            <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDashBoard2" OnCommand="dgRightNav_Command" />
        </asp:Panel>
    </form>
</body>
</html>
