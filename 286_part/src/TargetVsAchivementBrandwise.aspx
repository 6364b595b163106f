<%@ Page Language="C#" AutoEventWireup="true" Inherits="TargetVsAchivementBrandwise" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Target Vs Achievement Brandwise</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblFromDate" runat="server" Text="From Date" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <cc1:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="Label2" runat="server" Text="To Date" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <cc1:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblSalesman" runat="server" Text="Salesman" />
        <asp:DropDownList ID="cmbSalesman" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Export To Excel" OnClick="btnExcel_Click" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
