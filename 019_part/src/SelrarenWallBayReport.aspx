<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelrarenWallBayReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Wall Bay Report</title>
    <script type="text/javascript">
        function LoadLineChart(data) {
            var series = eval(data), text = '';
            for (var i = 0; i < series.length; i++) {
                text += series[i].name + ':';
                for (var j = 0; j < series[i].dataPoints.length; j++) text += ' ' + series[i].dataPoints[j].y;
                text += '\n';
            }
            document.getElementById('chartContainer').innerText = text;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblErrormsg" runat="server" />
        <asp:Table ID="tblInformation" runat="server" />
        <table>
            <tr id="trgr" runat="server">
                <td>
                    Growth %: <asp:Label ID="Label1" runat="server" />
                    <asp:Table ID="tblSales" runat="server" />
                    <div id="chartContainer"></div>
                </td>
            </tr>
        </table>
        <asp:Label ID="lblTableEC" runat="server" />
        <asp:Label ID="lblTableVG" runat="server" />
        <asp:Label ID="lbltablePC" runat="server" />
    </form>
</body>
</html>
