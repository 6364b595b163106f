<%@ Page Language="C#" AutoEventWireup="true" Inherits="PendingEmailxml" %>
<!DOCTYPE html>
<html>
<head>
    <title>Pending Email</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:CheckBox ID="chkAllDistributor" runat="server" Text="Select All" AutoPostBack="true" OnCheckedChanged="chkAllDistributor_CheckedChanged" />
        <asp:GridView ID="grdPendingEmail" runat="server" AllowPaging="true" PageSize="20" OnPageIndexChanging="OnPageIndexChanging">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate><asp:CheckBox ID="chkRow" runat="server" /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="BtnDelete" runat="server" Text="Delete" OnClick="BtnDelete_Click" />
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
