<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.RouteMapView" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Route Map View</title>
    <asp:PlaceHolder ID="scriptPlaceholder" runat="server" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:Label ID="lblExecutive" runat="server" />
        <asp:DropDownList ID="ddlExecutive" runat="server" AppendDataBoundItems="true">
            <asp:ListItem Text="--Select--" Value="0" />
        </asp:DropDownList>
        <asp:Label ID="lblToday" runat="server" Text="Date" />
        <asp:TextBox ID="txtToday" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtToday" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnView" runat="server" Text="View" OnClick="btnView_Click" />
        <asp:Label ID="lbl2" runat="server" Text="Total Calls" /> <asp:Label ID="lblTotal" runat="server" />
        <asp:Label ID="lbl4" runat="server" Text="Productive" /> <asp:Label ID="lblProductive" runat="server" />
        <asp:Label ID="lbl6" runat="server" Text="Unproductive" /> <asp:Label ID="lblUnproductive" runat="server" />
        <asp:Label ID="lbl8" runat="server" Text="Activity" /> <asp:Label ID="lblActivity" runat="server" />
        <div id="map" style="width: 100%; height: 500px"></div>
    </form>
    <script type="text/javascript">
        var routeData = <%= ConvertDataTabletoString() %>;
        // Draws the calls in their order on the map (the Maps script that GenerateApiKey adds, when the key is set).
        function initialize() {
            if (!window.google || !google.maps) return;
            var map = new google.maps.Map(document.getElementById('map'), { zoom: 12 });
            var path = [];
            for (var i = 0; i < routeData.length; i++) {
                var r = routeData[i];
                if (r.Latitude == null || r.Longitude == null) continue;
                var p = new google.maps.LatLng(r.Latitude, r.Longitude);
                path.push(p);
                new google.maps.Marker({ position: p, map: map, label: String(r.Sequence), title: r.Party + ' ' + r.CallTime });
            }
            if (path.length > 0) map.setCenter(path[0]);
            new google.maps.Polyline({ path: path, map: map });
        }
        window.onload = initialize;
    </script>
</body>
</html>
