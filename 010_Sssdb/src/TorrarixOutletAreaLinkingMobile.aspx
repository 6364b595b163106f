<%@ Page Language="C#" AutoEventWireup="true" Inherits="TorrarixOutletAreaLinkingMobile" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Outlet Area Linking</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor :" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        <asp:CheckBox ID="chkHasSales" runat="server" Text="Has sales" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:LinkButton ID="lblLogout" runat="server" Text="Logout" OnClick="lblLogout_Click" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:GridView ID="gdv" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true"
            OnPageIndexChanging="OnPaging" OnRowEditing="EditCustomer" OnRowUpdating="UpdateCustomer" OnRowCancelingEdit="CancelEdit"
            OnRowDataBound="gdv_RowDataBound" OnRowCommand="gdv_RowCommand" OnRowDeleting="gdv_RowDeleting">
            <Columns>
                <asp:TemplateField HeaderText="Distributor">
                    <ItemTemplate><asp:Label ID="lblDistributor" runat="server" Text='<%# Eval("DISTRIBUTOR") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Customer Id">
                    <ItemTemplate><asp:Label ID="lblCustomerId" runat="server" Text='<%# Eval("CustomerId") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Party">
                    <ItemTemplate><asp:Label ID="lblParty" runat="server" Text='<%# Eval("PARTY") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Address">
                    <ItemTemplate><asp:Label ID="lblAddress" runat="server" Text='<%# Eval("Address") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Area">
                    <ItemTemplate><asp:Label ID="lblArea" runat="server" Text='<%# Eval("AREA") %>' /></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="cmbArea" runat="server" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowEditButton="true" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
