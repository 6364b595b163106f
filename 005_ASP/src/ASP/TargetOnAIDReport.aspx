<%@ Page Language="C#" AutoEventWireup="true" Inherits="ASP.TargetOnAIDReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Target On AID Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:DropDownList ID="ddlScheme" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlScheme_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlBeneficiary" runat="server" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderFromDate" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:CalendarExtender ID="CalendarExtenderToDate" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:CheckBox ID="chkIncludeChild" runat="server" Text="Include Child" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:ImageButton ID="btnExport" runat="server" AlternateText="Export" OnClick="btnExport_Click" />
        <span id="lblMessage" runat="server"></span>
        <asp:GridView ID="dgTargetOnAID" runat="server" AllowPaging="true" OnPageIndexChanging="dgTargetOnAID_PageIndexChanging" />
    </form>
</body>
</html>
