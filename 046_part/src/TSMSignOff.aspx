<%@ Page Language="C#" AutoEventWireup="true" Inherits="TSMSignOff" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>TSM Sign Off</title></head>
<body>
    <form id="Form1" runat="server">
        <asp:DataGrid ID="dgModuleList" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Module">
                    <ItemTemplate>
                        <asp:Label ID="lblModuleID" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "Id") %>' Visible="false" />
                        <asp:Label ID="lblName" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "NAME") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Signed Off">
                    <ItemTemplate>
                        <asp:RadioButton ID="rdBtnYes" runat="server" Text="Yes" GroupName="SignOff" Checked='<%# DataBinder.Eval(Container.DataItem, "moduleid") != DBNull.Value %>' />
                        <asp:RadioButton ID="rdBtnNo" runat="server" Text="No" GroupName="SignOff" Checked='<%# DataBinder.Eval(Container.DataItem, "moduleid") == DBNull.Value %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
