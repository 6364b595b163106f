<%@ Page Language="C#" AutoEventWireup="true" Inherits="Forecast" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Forecast</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblPlanType" runat="server" Text="Plan Type :" />
        <asp:DropDownList ID="ddlPlantypeList" runat="server">
            <asp:ListItem Value="0">Select Plan Type</asp:ListItem>
            <asp:ListItem Value="1">Plan</asp:ListItem>
            <asp:ListItem Value="2">Forecast</asp:ListItem>
        </asp:DropDownList>
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblMonth" runat="server" Text="Month :" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:Label ID="lblYear" runat="server" Text="Year :" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:Button ID="BtnDisplay" runat="server" Text="Display" OnClick="BtnDisplay_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:DataGrid ID="dgForecastList" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Id">
                    <ItemTemplate><asp:Label ID="lblID" runat="server" Text='<%# Eval("Id") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Name" HeaderText="Name" />
                <asp:TemplateColumn HeaderText="Qty">
                    <ItemTemplate><asp:TextBox ID="txtQTY" runat="server" Text='<%# Eval("qty") %>' /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
