<%@ Page Language="C#" AutoEventWireup="true" Inherits="WeeklyPlanning" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Weekly Planning</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblTSE" runat="server" />
        <asp:DropDownList ID="ddlTSE" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTSE_SelectedIndexChanged" />
        <asp:Label ID="lblBrand" runat="server" />
        <asp:DropDownList ID="ddlBrand" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBrand_SelectedIndexChanged" />
        Month <asp:DropDownList ID="ddlMonth" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlMonth_SelectedIndexChanged" />
        Year <asp:DropDownList ID="ddlYear" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlYear_SelectedIndexChanged" />
        Week 1 <asp:TextBox ID="txtWeek1" runat="server" />
        Week 2 <asp:TextBox ID="txtWeek2" runat="server" />
        Week 3 <asp:TextBox ID="txtWeek3" runat="server" />
        Week 4 <asp:TextBox ID="txtWeek4" runat="server" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Button ID="btnEdit" runat="server" Text="Edit" Visible="false" OnClick="btnEdit_Click" />
        <asp:Button ID="btnFetch" runat="server" Text="Fetch" OnClick="btnFetch_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" Visible="false" OnClick="btnCancel_Click" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgProjection" />
        <asp:DataGrid ID="dgProjection" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:BoundColumn DataField="Id" HeaderText="Id" />
                <asp:TemplateColumn HeaderText="Name">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkName" runat="server" Text='<%# Eval("Name") %>' CommandName='<%# Eval("Name") %>' CommandArgument='<%# Eval("Id") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Projection" HeaderText="Projection" />
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgProjection" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgProjection" />
    </form>
</body>
</html>
