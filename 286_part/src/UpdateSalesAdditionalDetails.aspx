<%@ Page Language="C#" AutoEventWireup="true" Inherits="UpdateSalesAdditionalDetails" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Update Sales Additional Details</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblFrom" runat="server" Text="From" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <cc1:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDate" Format="dd-MMM-yyyy" />
        <asp:Label ID="lblTo" runat="server" Text="To" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <cc1:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDate" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <div id="dvGrid" runat="server">
                    <asp:GridView ID="gdv" runat="server" />
                </div>
                <div id="Div1" runat="server">
                    <asp:Button ID="btnHidden" runat="server" Text="Refresh" OnClick="btnHidden_Click" />
                </div>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
