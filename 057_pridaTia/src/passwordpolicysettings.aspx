<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.PasswordPolicySettings" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Password Policy Settings</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblMessage" runat="server" />
        <div id="DIV1" runat="server">
            <asp:DataGrid ID="dgSettingsPassPoly" runat="server" AutoGenerateColumns="false" OnItemCommand="dgSettingsPassPoly_ItemCommand">
                <Columns>
                    <asp:BoundColumn DataField="KeyName" HeaderText="Key" />
                    <asp:BoundColumn DataField="Value" HeaderText="Value" />
                    <asp:TemplateColumn HeaderText="New Value">
                        <ItemTemplate>
                            <asp:TextBox ID="txtvalue" runat="server" Text='<%# Eval("Value") %>' />
                        </ItemTemplate>
                    </asp:TemplateColumn>
                </Columns>
            </asp:DataGrid>
        </div>
        <asp:Button ID="btnUpdateGrd" runat="server" Text="Update" OnClick="btnUpdateGrd_Click" />
    </form>
</body>
</html>
