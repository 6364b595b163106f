<%@ Page Language="C#" AutoEventWireup="true" Inherits="SelsalixMiniSalesmanTimeSheet" %>
<!DOCTYPE html>
<html>
<head>
    <title>Executive Time Sheet</title>
    <script type="text/javascript">
        // The Activity cells of the report call these: show the activities of the row, and hide them again.
        function myFunction(activity) {
            document.getElementById('myActivity').innerHTML = decodeURIComponent(activity);
            document.getElementById('activityModal').style.display = 'block';
        }
        function closeModal() {
            document.getElementById('activityModal').style.display = 'none';
        }
    </script>
</head>
<body>
    <form id="frmSelsalixMiniSalesmanWorkingTimeSheet" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="idSelsalixMiniSalesmanWorkingTimeSheet" runat="server">
            <asp:HiddenField ID="SelsalixMiniSalesmanWorkingTimeSheetId" runat="server" />
            <asp:TextBox ID="txtAreaID" runat="server" Visible="false" />
            <asp:DropDownList ID="ddlSalesman" runat="server" />
            <asp:TextBox ID="txtFromDate" runat="server" />
            <asp:CalendarExtender ID="txtFromDate_CalendarExtender" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
            <asp:TextBox ID="txtToDate" runat="server" />
            <asp:CalendarExtender ID="txttoDate_CalendarExtender" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
            <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
            <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
            <asp:ImageButton ID="btnExport" runat="server" AlternateText="Export" OnClick="btnExport_Click" />
            <asp:Button ID="btnExportCSV" runat="server" Text="CSV" OnClick="btnExportCSV_Click" />
            <asp:Label ID="lblErrorMsg" runat="server" Visible="false" />
            <div id="report"><asp:Label ID="lblReport" runat="server" /></div>
        </div>
        <div id="activityModal" style="display: none">
            <asp:Label ID="myModalLabel" runat="server" Text="Activity" />
            <asp:Label ID="myActivity" runat="server" />
            <asp:Button ID="btnClose" runat="server" Text="Close" OnClick="CloseButton_Click" />
        </div>
    </form>
</body>
</html>
