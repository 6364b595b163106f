<%@ Page Language="C#" AutoEventWireup="false" Inherits="frmUserDeleteLinks" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Delete User Links</title>
</head>
<body>
    <form id="Form2" runat="server">
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="grdCustUser" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="grdCustUser" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="grdCustUser" />
        <asp:DataGrid ID="grdCustUser" runat="server" AutoGenerateColumns="false" DataKeyField="UserID" AllowPaging="true">
            <PagerStyle Visible="false" />
            <Columns>
                <asp:BoundColumn DataField="UserID" HeaderText="Customer Id" />
                <asp:BoundColumn DataField="UserName" HeaderText="Customer" />
                <asp:BoundColumn DataField="DivisionName" HeaderText="Division" />
                <asp:TemplateColumn HeaderText="Division Id">
                    <ItemTemplate>
                        <asp:Label ID="lblDivisionId" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "DivisionId") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="New User">
                    <ItemTemplate>
                        <asp:DropDownList ID="ddlNewUser" runat="server" />
                    </ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" />
    </form>
</body>
</html>
