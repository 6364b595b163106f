<%@ Page Language="C#" AutoEventWireup="true" Inherits="OctroiZoneRate" %>
<!DOCTYPE html>
<html>
<head>
    <title>Octroi Zone Rate</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblError" runat="server" />
        <asp:DataGrid ID="dgForecastList" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Octroi Zone">
                    <ItemTemplate><asp:Label ID="lblID" runat="server" Visible="false" Text='<%# DataBinder.Eval(Container.DataItem, "Id") %>' /><%# DataBinder.Eval(Container.DataItem, "Name") %></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Rate">
                    <ItemTemplate><asp:TextBox ID="txtQTY" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "qty") %>' /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
