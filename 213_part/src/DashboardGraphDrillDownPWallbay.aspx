<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashboardGraphDrillDownPWallbay" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Dashboard Graph Drill Down (Wall Bays)</title>
    <script type="text/javascript">
        var levels = '<%= HttpUtility.JavaScriptStringEncode(Convert.ToString(Session["AreaLevel"])) %>'.split(',');
        var path = [];
        function selectedMonths() {
            var list = document.getElementById('lstMonth'), months = '';
            for (var i = 0; i < list.options.length; i++) if (list.options[i].selected) months += list.options[i].value + ',';
            return months;
        }
        // A slice a row (its name and value); a click on one shows the next level's slices within it.
        function loadPieGraph(data, level) {
            var chart = document.getElementById('chart');
            chart.innerHTML = '';
            for (var i = 0; i < (data || []).length; i++) {
                var slice = document.createElement('a');
                slice.href = '#';
                slice.style.color = data[i].color;
                slice.textContent = data[i].name + ': ' + data[i].y;
                slice.onclick = (function (name) { return function () { graphClick(level, name); return false; }; })(data[i].name);
                chart.appendChild(slice);
                chart.appendChild(document.createElement('br'));
            }
            document.getElementById('divAreaLevel').textContent = levels[level];
            document.getElementById('hdnLevelText').value = levels[level];
        }
        function graphClick(level, name) {
            if (level + 1 >= levels.length) return;
            path.push({ level: level, name: name });
            PageMethods.GraphClick(levels[level + 1], levels[level], name, selectedMonths(), document.getElementById('ddlYear').value,
                document.getElementById('ddlUOM').options[document.getElementById('ddlUOM').selectedIndex].text,
                function (result) { loadPieGraph(JSON.parse(result || '[]'), level + 1); });
        }
        function back() {
            path.pop();
            var last = path[path.length - 1];
            if (!last) { document.getElementById('btnCreatePieChart').click(); return false; }
            path.pop();
            graphClick(last.level, last.name);
            return false;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="script" runat="server" EnablePageMethods="true" />
        <asp:ListBox ID="lstMonth" runat="server" SelectionMode="Multiple" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:DropDownList ID="ddlUOM" runat="server" />
        <asp:Button ID="btnCreatePieChart" runat="server" Text="Show" OnClick="btnCreatePieChart_Click" />
        <asp:Button ID="btnExportToExcel" runat="server" Text="Export To Excel" OnClick="btnExportToExcel_Click" />
        <asp:ImageButton ID="btnBack" runat="server" AlternateText="Back" OnClientClick="return back();" />
        <asp:HiddenField ID="hdnLevelText" runat="server" />
        <div id="divAreaLevel" runat="server" style="display: none"></div>
        <div id="chart"></div>
    </form>
</body>
</html>
