<%@ Page Language="C#" AutoEventWireup="false" Inherits="SchemeDashboard" %>
<!DOCTYPE html>
<html>
<head>
    <title>Scheme Dashboard</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:CheckBox ID="chkAllProclaimzSchemes" runat="server" Text="Select All" Visible="false" AutoPostBack="true" OnCheckedChanged="chkAllProclaimzSchemes_CheckedChanged" />
        <asp:DataGrid ID="dgProClaimzSchemes" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Select">
                    <ItemTemplate><asp:CheckBox ID="chkbox" runat="server" Checked='<%# Convert.ToBoolean(DataBinder.Eval(Container.DataItem, "IsDashboardScheme")) %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Scheme Id">
                    <ItemTemplate><asp:Label ID="schemeId" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "SchemeId") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="SchemeName" HeaderText="Scheme" />
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" />
        <asp:Label ID="lblSuccessMsg" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
