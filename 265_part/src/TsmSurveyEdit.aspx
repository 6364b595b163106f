<%@ Page Language="C#" AutoEventWireup="true" Inherits="TsmSurveyEdit" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>TSM Survey Edit</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="Label1" runat="server" Text="This outlet's survey of this date is already entered." />
        <asp:Button ID="btnEdit" runat="server" Text="Edit" OnClick="btnEdit_Click" />
        <asp:Button ID="btnContinue" runat="server" Text="Continue" OnClick="btnContinue_Click" />
        <asp:DataGrid ID="dgTSMRelevance" runat="server" AutoGenerateColumns="false" OnItemCommand="dgTSMRelevance_ItemCommand" OnItemDataBound="dgTSMRelevance_ItemDataBound">
            <Columns>
                <asp:TemplateColumn>
                    <ItemTemplate>
                        <asp:Label ID="Label1" runat="server" Text='<%# Eval("Name") %>' />
                        <asp:LinkButton ID="Linkbutton2" runat="server" Text='<%# Eval("Name") %>' CommandName='<%# Eval("Name") %>' CommandArgument='<%# Eval("Id") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn>
                    <ItemTemplate>
                        <asp:Label ID="Label2" runat="server" Text='<%# Eval("Status") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
    </form>
</body>
</html>
