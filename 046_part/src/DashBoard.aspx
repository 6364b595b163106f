<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashBoard" %>
<!DOCTYPE html>
<html>
<head><title>DashBoard</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:DataGrid ID="dgControl" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Report">
                    <ItemTemplate>
                        <asp:CheckBox ID="chkBox" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "Reporttitle") %>' Checked='<%# Convert.ToString(DataBinder.Eval(Container.DataItem, "isdashboard")) == "1" || Convert.ToString(DataBinder.Eval(Container.DataItem, "isdashboard")) == "True" %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btUpdate" runat="server" Text="Update" OnClick="btUpdate_Click" />
    </form>
</body>
</html>
