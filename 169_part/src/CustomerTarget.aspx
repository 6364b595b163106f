<%@ Page Language="C#" AutoEventWireup="false" Inherits="CustomerTarget" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Customer Target</title>
    <script type="text/javascript">
        function CustomerSelected(source, eventArgs) { document.getElementById('<%= hdfCustomerid.ClientID %>').value = eventArgs.get_value(); }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager1" runat="server" EnablePageMethods="true" />
        <asp:Label ID="lblCustomer" runat="server" />
        <asp:TextBox ID="txtCustomerCode" runat="server" />
        <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtCustomerCode" ServicePath="Customer_history.asmx" ServiceMethod="GetCustomer_name" UseContextKey="true" MinimumPrefixLength="3" OnClientItemSelected="CustomerSelected" />
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtCustomerCode" />
        <asp:Label ID="Label1" runat="server" Text="Target Type" />
        <asp:DropDownList ID="ddlType" runat="server">
            <asp:ListItem Value="2">SNOP</asp:ListItem>
            <asp:ListItem Value="3">AOP</asp:ListItem>
        </asp:DropDownList>
        <asp:Label ID="lblFinancialYear" runat="server" Text="Financial Year" />
        <asp:DropDownList ID="cmbYear" runat="server" AutoPostBack="true" />
        <asp:Label ID="lblError" runat="server" />
        <asp:Button ID="btGetTarget" runat="server" Text="Get Target" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:GridView ID="grdTotal" runat="server" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgCustomerTarget" />
            <asp:DataGrid ID="dgCustomerTarget" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
                <Columns>
                    <asp:BoundColumn DataField="BrandId" Visible="false" />
                    <asp:TemplateColumn>
                        <ItemTemplate><asp:LinkButton ID="Linkbutton1" runat="server" CommandName="Edit" CommandArgument='<%# Eval("BrandId") %>' Text='<%# Eval("Name") %>' /></ItemTemplate>
                    </asp:TemplateColumn>
                    <asp:BoundColumn DataField="Month01" />
                    <asp:BoundColumn DataField="Month02" />
                    <asp:BoundColumn DataField="Month03" />
                    <asp:BoundColumn DataField="Month04" />
                    <asp:BoundColumn DataField="Month05" />
                    <asp:BoundColumn DataField="Month06" />
                    <asp:BoundColumn DataField="Month07" />
                    <asp:BoundColumn DataField="Month08" />
                    <asp:BoundColumn DataField="Month09" />
                    <asp:BoundColumn DataField="Month10" />
                    <asp:BoundColumn DataField="Month11" />
                    <asp:BoundColumn DataField="Month12" />
                    <asp:BoundColumn DataField="Total" HeaderText="Total" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgCustomerTarget" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgCustomerTarget" />
        </div>
    </form>
</body>
</html>
