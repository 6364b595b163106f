<%@ Page Language="C#" AutoEventWireup="false" Inherits="Reports.Customerlink.CustomerLink" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head runat="server" id="Head1">
    <title>Retailer Link</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager1" runat="server" />
        <asp:Label ID="lblState" runat="server" />
        <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="cmbDistributor" runat="server" AutoPostBack="true" />
        <asp:Label ID="lblCustomer" runat="server" />
        <asp:RadioButtonList ID="rbnType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rbnType_SelectedIndexChanged">
            <asp:ListItem Value="New" Selected="True">New</asp:ListItem>
            <asp:ListItem Value="Linked">Linked</asp:ListItem>
        </asp:RadioButtonList>
        <asp:DropDownList ID="cmbCustomer" runat="server" Visible="false" />
        <asp:DropDownList ID="cmbOption" runat="server" Visible="false"><asp:ListItem>All</asp:ListItem></asp:DropDownList>
        <asp:CheckBox ID="chkHasSales" runat="server" Text="Has Sales" AutoPostBack="true" OnCheckedChanged="chkHasSales_CheckedChanged" />
        <asp:Label ID="lblCCode" runat="server" /> <asp:TextBox ID="txtCode" runat="server" />
        <asp:Label ID="lblCustomers" runat="server" /> <asp:TextBox ID="txtCustomerCode" runat="server" />
        <asp:AutoCompleteExtender ID="aceCname" runat="server" TargetControlID="txtCustomerCode" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtCustomerCode" />
        <asp:HiddenField ID="hdfCustomerid" runat="server" />
        <asp:UpdatePanel ID="UplCustlink" runat="server"><ContentTemplate><asp:Label ID="lblErrorMsg" runat="server" /></ContentTemplate></asp:UpdatePanel>
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" OnClick="Export_Click" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" OnClick="Text_Click" />
        <asp:Button ID="BtnExportToCsv" runat="server" Text="Export To CSV" OnClick="BtnExportToCsv_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgCustomerLink" />
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgCustomerLink" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgCustomerLink" />
            <asp:DataGrid ID="dgCustomerLink" runat="server" AutoGenerateColumns="false" DataKeyField="Id">
                <Columns>
                    <asp:TemplateColumn HeaderText="Code">
                        <ItemTemplate>
                            <asp:LinkButton ID="Linkbutton1" runat="server" CommandName="Edit" CommandArgument='<%# Eval("TargetId") %>' Text='<%# Eval("Code") %>' />
                        </ItemTemplate>
                    </asp:TemplateColumn>
                    <asp:BoundColumn DataField="Distributor" HeaderText="Distributor" />
                    <asp:BoundColumn DataField="Name" HeaderText="Name" />
                    <asp:BoundColumn DataField="Party" HeaderText="Party" />
                    <asp:BoundColumn DataField="LicenceType" HeaderText="Licence Type" />
                    <asp:BoundColumn DataField="LicenceNo" HeaderText="Licence No" />
                </Columns>
            </asp:DataGrid>
        </div>
    </form>
</body>
</html>
