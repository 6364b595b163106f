<%@ Page Language="C#" AutoEventWireup="true" Inherits="OutletTarget" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head><title>Outlet Target</title></head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="cmbCustomerGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbCustomerGroup_SelectedIndexChanged" />
        <asp:DropDownList ID="cmbCustomer" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbCustomer_SelectedIndexChanged" />
        <asp:DropDownList ID="cmbYear" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbYear_SelectedIndexChanged" />
        <asp:CheckBox ID="ChkGroupOutlet" runat="server" Text="Group Outlet" />
        <asp:Button ID="btGetTarget" runat="server" Text="Get Target" OnClick="btGetTarget_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" OnClick="btnSelectedRecord_Click" />
        <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgCustomerTarget" OnCommand="DataGridNavigator1_Command" />
        <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgCustomerTarget" OnCommand="DataGridNavigator2_Command" />
        <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgCustomerTarget" OnCommand="DataGridNavigator3_Command" />
        <asp:DataGrid ID="dgCustomerTarget" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false" OnItemCommand="dgCustomerTarget_ItemCommand" OnPageIndexChanged="dgCustomerTarget_PageIndexChanged">
            <Columns>
                <asp:TemplateColumn HeaderText="Name">
                    <ItemTemplate>
                        <asp:LinkButton ID="Linkbutton1" runat="server" Text='<%# Eval("Name") %>' CommandName="Edit" CommandArgument='<%# Eval("BrandId") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Total" HeaderText="Total" />
                <asp:BoundColumn DataField="Month01" />
                <asp:BoundColumn DataField="Month02" />
                <asp:BoundColumn DataField="Month03" />
                <asp:BoundColumn DataField="Month04" />
                <asp:BoundColumn DataField="Month05" />
                <asp:BoundColumn DataField="Month06" />
                <asp:BoundColumn DataField="Month07" />
                <asp:BoundColumn DataField="Month08" />
                <asp:BoundColumn DataField="Month09" />
                <asp:BoundColumn DataField="Month10" />
                <asp:BoundColumn DataField="Month11" />
                <asp:BoundColumn DataField="Month12" />
            </Columns>
        </asp:DataGrid>
    </form>
</body>
</html>
