<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashBoardGraph" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Dashboard Graph</title>
    <script type="text/javascript">
        // The page's scripts run at $(document).ready(...); the IsDashboardRedirection setting's makes the first graph a link.
        function $(target) {
            var element = typeof target === 'string' ? document.querySelector(target) : target;
            return {
                ready: function (f) { document.addEventListener('DOMContentLoaded', f); },
                css: function (name, value) { if (element) element.style[name] = value; },
                click: function (f) { if (element) element.addEventListener('click', f); }
            };
        }
        // A graph's rows (x, y and name), a line each, in its div.
        function loadDynamicGraph(json, div, type, name, isMonthInclude) {
            var rows = JSON.parse(json), html = '<b>' + name + '</b>';
            for (var i = 0; i < rows.length; i++) html += '<br>' + (rows[i].name || '') + ' ' + rows[i].x + ': ' + rows[i].y;
            document.getElementById(div).innerHTML = html;
        }
        function loadOdometerGraph(div, total, assetCount, average) {
            document.getElementById(div).innerHTML = 'Total: ' + total + '<br>Assets: ' + assetCount + '<br>Average: ' + average;
        }
        function setHeight(tab) { }
        function go(url) { var frames = document.getElementsByClassName('ifurl'); for (var i = 0; i < frames.length; i++) frames[i].src = url; }
        function GenerateGraphOnLoad() { }
        // The filters ticked and the dates typed, for btnFilter_Click.
        function collectFilters() {
            var boxes = document.getElementsByClassName('dCheckBoxClasss'), ids = '';
            for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) ids += boxes[i].value + ',';
            document.getElementById('hdnFilter').value = ids;
            var from = document.getElementById('FromDate'), to = document.getElementById('ToDate');
            document.getElementById('hdnFromDate').value = from ? from.value : '';
            document.getElementById('hdnToDate').value = to ? to.value : '';
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="divFilterIcon" runat="server" visible="false">Filter</div>
        <asp:Panel ID="panelFilter" runat="server" Visible="false">
            <asp:Accordion ID="accordion" runat="server" />
            <div id="btnDiv" runat="server" visible="false">
                <div id="save_value" runat="server" style="display: none">
                    <asp:ImageButton ID="btnFilter" runat="server" AlternateText="Apply" OnClientClick="collectFilters();" OnClick="btnFilter_Click" />
                </div>
            </div>
        </asp:Panel>
        <asp:HiddenField ID="hdnFilter" runat="server" />
        <asp:HiddenField ID="hdnFromDate" runat="server" />
        <asp:HiddenField ID="hdnToDate" runat="server" />
        <asp:HiddenField ID="hdnRegionId" runat="server" />
        <asp:HiddenField ID="hdnUOM" runat="server" />
        <asp:ImageButton ID="btnRegion" runat="server" AlternateText="Region" style="display: none" OnClick="GetSelectedFilters" />
        <asp:Button ID="btnBack" runat="server" Text="Back" style="display: none" OnClick="btnBack_click" />
        <asp:Button ID="btnUOM" runat="server" Text="UOM" style="display: none" OnClick="ddlUOM_SelectedIndexChanged" />
        <asp:TabContainer ID="TabContainer1" runat="server" AutoPostBack="true" OnActiveTabChanged="TabContainerContent_OnActiveTabChanged" />
    </form>
</body>
</html>
