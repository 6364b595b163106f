<%@ Page Language="C#" AutoEventWireup="true" Inherits="CostCard" %>
<!DOCTYPE html>
<html>
<head>
    <title>Cost Card</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClick="MyLnkButton_Click" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Label ID="lblError" runat="server" />
        <asp:DataGrid ID="dgForecastList" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Item">
                    <ItemTemplate>
                        <asp:Label ID="lblID" runat="server" Visible="false" Text='<%# DataBinder.Eval(Container.DataItem, "Id") %>' />
                        <asp:Label ID="lblName" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "Name") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="MRP">
                    <ItemTemplate>
                        <asp:TextBox ID="txtQTY" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "qty") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnOctroiReimbursement" runat="server" Text="Octroi Reimbursement" OnClick="btnOctroiReimbursement_Click" />
        <asp:GridView ID="GridView1" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    </form>
</body>
</html>
