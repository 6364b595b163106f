<%@ Page Language="C#" AutoEventWireup="true" Inherits="BFTargetDashboardGraph" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>BF Target Dashboard</title>
    <script type="text/javascript">
        // The page's scripts run at $(document).ready(...).
        function $(target) { return { ready: function (f) { document.addEventListener('DOMContentLoaded', f); } }; }
        // A graph in its div (idGraph1, idGraph2 ...): the tables as the page writes them, a chart's points as text.
        function CreateDashboardGraph(data, div, type, name) {
            var element = document.getElementById(div);
            if (!element) { element = document.createElement('div'); element.id = div; document.getElementById('divGraphs').appendChild(element); }
            element.innerHTML = '<b>' + name + '</b>' + (type.indexOf('TABULAR') >= 0 ? data : '<pre>' + data.replace(/</g, '&lt;') + '</pre>');
        }
        function hideIcon() { var icon = document.getElementById('imgLoading'); if (icon) icon.style.display = 'none'; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblCriteria" runat="server" />
        <span id="imgLoading">Loading...</span>
        <div id="divGraphs"><div id="idGraph1"></div><div id="idGraph2"></div></div>
    </form>
</body>
</html>
