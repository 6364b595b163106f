<%@ Page Language="C#" AutoEventWireup="false" Inherits="OmronStockSalesDashboard" %>
<!DOCTYPE html>
<html>
<head>
    <title>Omron Stock Sales Dashboard</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblregion" runat="server" Text="Region" />
        <asp:DropDownList ID="ddlregion" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlregion_SelectedIndexChanged" />
        <asp:Label ID="lblstate" runat="server" Text="State" />
        <asp:DropDownList ID="ddlstate" runat="server" AutoPostBack="true" Enabled="false" OnSelectedIndexChanged="ddlstate_SelectedIndexChanged" />
        <asp:Label ID="lblcity" runat="server" Text="City" />
        <asp:DropDownList ID="ddlcity" runat="server" AutoPostBack="true" Enabled="false" OnSelectedIndexChanged="ddlcity_SelectedIndexChanged" />
        Distributor <asp:DropDownList ID="ddldistributor" runat="server" Enabled="false" />
        Period (MM-yyyy) <asp:TextBox ID="txtperiod" runat="server" />
        <asp:Button ID="btnOk" runat="server" Text="OK" OnClick="btnOk_Click" />
        <asp:Label ID="errmsg" runat="server" ForeColor="Red" Visible="false" Text="Please select Region, State and City" />
        <asp:Button ID="btnExcelValue" runat="server" Text="Export Values" Visible="false" />
        <asp:GridView ID="dgDistItemOpeningStock" runat="server" AutoGenerateColumns="true" Visible="false">
            <Columns>
                <asp:TemplateField HeaderText="Items">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkbtn" runat="server" Text="Items" data-ID='<%# Eval("DistributorId") %>' OnClick="lnkbtn_Click" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnExcelQty" runat="server" Text="Export Quantities" Visible="false" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="true" Visible="false" />
    </form>
</body>
</html>
