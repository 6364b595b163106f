<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashboardGraphDrillDown" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Dashboard Graph Drill Down</title>
    <script type="text/javascript">
        var levels = '<%= HttpUtility.JavaScriptStringEncode(Convert.ToString(Session["AreaLevel"])) %>'.split(',');
        function selectedMonths() {
            var list = document.getElementById('lstMonth'), months = '';
            for (var i = 0; i < list.options.length; i++) if (list.options[i].selected) months += list.options[i].value + ',';
            return months;
        }
        // A slice a row (its name and value); a click on one shows the next level's slices within it.
        function loadPieGraph(data, level, excelData) {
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
            document.getElementById('divExcelData').innerHTML = excelData;
            document.getElementById('divAreaLevel').textContent = levels[level];
        }
        function graphClick(level, name) {
            if (level + 1 >= levels.length) return;
            PageMethods.GraphClick(levels[level + 1], levels[level], name, selectedMonths(), document.getElementById('ddlYear').value,
                document.getElementById('ddlUOM').options[document.getElementById('ddlUOM').selectedIndex].text, false, false,
                function (result) { loadPieGraph(JSON.parse(result[0] || '[]'), level + 1, result[1]); });
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <asp:ListBox ID="lstMonth" runat="server" SelectionMode="Multiple" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:DropDownList ID="ddlUOM" runat="server" />
        <asp:Button ID="btnCreatePieChart" runat="server" Text="Show" OnClick="btnCreatePieChart_Click" />
        <div id="divAreaLevel" runat="server" style="display: none"></div>
        <div id="chart"></div>
        <div id="divExcelData"></div>
    </form>
</body>
</html>
