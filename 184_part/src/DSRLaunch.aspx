<%@ Page Language="C#" AutoEventWireup="true" Inherits="_DSRLaunch" %>
<!DOCTYPE html>
<html>
<head>
    <title>DSR Launch</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:MultiView ID="MultiView1" runat="server" ActiveViewIndex="0">
            <asp:View ID="View1" runat="server">
                <asp:TextBox ID="txtSysDate" runat="server" />
                <asp:Label ID="lblUserName" runat="server" />
                <asp:Label ID="lblBrand" runat="server" />
                <asp:DropDownList ID="ddlBrand" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBrand_SelectedIndexChanged" />
                <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
                <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
                <asp:Label ID="lblErrorMsg" runat="server" />
                <asp:Label ID="lblOplan" runat="server" Text="Outlet Plan" Visible="false" />
                <asp:TextBox ID="txtOutletPlan" runat="server" Visible="false" />
                <asp:Label ID="lblOActual" runat="server" Text="Outlet Actual" Visible="false" />
                <asp:TextBox ID="txtOutletActual" runat="server" Visible="false" />
                <asp:DataGrid ID="dgDSRLaunch" runat="server" AutoGenerateColumns="false">
                    <Columns>
                        <asp:TemplateColumn HeaderText="Item Size">
                            <ItemTemplate>
                                <asp:Label ID="lblID" runat="server" Visible="false" Text='<%# DataBinder.Eval(Container.DataItem, "ITEMSIZEID") %>' />
                                <asp:Label ID="lblItemSize" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "ITEMSIZE") %>' />
                            </ItemTemplate>
                        </asp:TemplateColumn>
                        <asp:TemplateColumn HeaderText="Planned Qty">
                            <ItemTemplate>
                                <asp:TextBox ID="txtPQTY" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "PLANNEDQTY") %>' />
                            </ItemTemplate>
                        </asp:TemplateColumn>
                        <asp:TemplateColumn HeaderText="Actual Qty">
                            <ItemTemplate>
                                <asp:TextBox ID="txtAQTY" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "ACTUALQTY") %>' />
                            </ItemTemplate>
                        </asp:TemplateColumn>
                    </Columns>
                </asp:DataGrid>
                <asp:Button ID="btnGenerate" runat="server" Text="Generate" Visible="false" OnClick="btnGenerate_Click" />
            </asp:View>
            <asp:View ID="View2" runat="server">
                <asp:Label ID="Label1" runat="server" />
                <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
                <asp:Button ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
