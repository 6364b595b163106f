<%@ Page Language="C#" AutoEventWireup="true" Inherits="PremisesSelection" %>
<!DOCTYPE html>
<html>
<head><title>Premises Selection</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:DataGrid ID="grdControl" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Select">
                    <ItemTemplate>
                        <asp:CheckBox ID="chkbox" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "NAME") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btSave" runat="server" Text="Save" OnClick="btSave_Click" />
    </form>
</body>
</html>
