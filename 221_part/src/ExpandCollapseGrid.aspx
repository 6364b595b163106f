<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExpandCollapseGrid" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Distributor Group Wise Sales</title>
</head>
<body>
    <form id="form1" runat="server">
        Distributor <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblT_Outlet" runat="server" Text="Distributors :" Visible="false" />
        <asp:Label ID="lblOutlet" runat="server" Visible="false" />
        Year <asp:DropDownList ID="ddlYear" runat="server" />
        Unit <asp:DropDownList ID="ddlUnit" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Label ID="lblShowSelectedItem" runat="server" Visible="false">
            Year: <asp:Label ID="lblYear" runat="server" /> Unit: <asp:Label ID="lblUom" runat="server" />
        </asp:Label>
        <asp:Label ID="lblMessage" runat="server" />
        <div id="divDisCount" runat="server"><asp:Label ID="lblDistCount" runat="server" /></div>
        <div id="DivExcel" runat="server"><asp:Button ID="btExcel" runat="server" Text="Export To Excel" OnClick="btExcel_Click" /></div>
        <asp:GridView ID="gvCustomers" runat="server" AllowPaging="true" OnPageIndexChanging="OnPageIndexChanging" OnRowDataBound="OnRowDataBound">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:GridView ID="gvOrders" runat="server" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
