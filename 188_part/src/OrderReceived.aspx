<%@ Page Language="C#" AutoEventWireup="false" Inherits="OrderReceived" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<!DOCTYPE html>
<html>
<head><title>Order Received</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor" /> <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblContact" runat="server" Text="Contact" /> <asp:TextBox ID="txtContact" runat="server" />
        <asp:Label ID="lblIndentDate" runat="server" Text="Indent Date" /> <asp:TextBox ID="txtIndentDate" runat="server" />
        <asp:Label ID="Label1" runat="server" />
        <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtIndentDate" Format="dd/MMM/yyyy" />
        <asp:Label ID="lblExpectedDispatch" runat="server" Text="Expected Dispatch" /> <asp:TextBox ID="txtDispatchDate" runat="server" />
        <asp:Label ID="Label2" runat="server" />
        <ajaxToolkit:CalendarExtender ID="Calendarextender2" runat="server" TargetControlID="txtDispatchDate" Format="dd/MMM/yyyy" />
        <asp:Label ID="lblRemarks" runat="server" Text="Remarks" /> <asp:TextBox ID="txtRemarks" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" />
        <asp:Label ID="lblItem" runat="server" Text="Item" /> <asp:DropDownList ID="ddlItem" runat="server" />
        <asp:Label ID="lblCases" runat="server" Text="Cases" /> <asp:TextBox ID="txtCases" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" />
        <asp:DataGrid ID="dgOrder" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn><ItemTemplate><asp:CheckBox ID="ChkOrder" runat="server" /></ItemTemplate></asp:TemplateColumn>
                <asp:BoundColumn DataField="ItemName" HeaderText="Item" />
                <asp:BoundColumn DataField="Cases" HeaderText="Cases" />
                <asp:BoundColumn DataField="ItemId" Visible="false" />
                <asp:TemplateColumn HeaderText="Date"><ItemTemplate><asp:TextBox ID="txtDate" runat="server" /></ItemTemplate></asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
    </form>
</body>
</html>
