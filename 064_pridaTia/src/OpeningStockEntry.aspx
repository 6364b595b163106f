<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.OpeningStockEntry" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Opening Stock Entry</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        Distributor: <asp:DropDownList ID="ddlDistributor" runat="server" />
        <asp:Label ID="lblDivision" runat="server" Text="Division" />: <asp:DropDownList ID="ddlDivision" runat="server" />
        UOM: <asp:DropDownList ID="ddlUOM" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUOM_SelectedIndexChanged" />
        Reporting Date: <asp:DropDownList ID="ddlInvTP" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlInvTP_SelectedIndexChanged" />
        Date: <asp:TextBox ID="txtOpeningDate" runat="server" />
        <asp:Button ID="btnOk" runat="server" Text="OK" OnClick="btnOk_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:DataGrid ID="dgDistItemOpeningStock" runat="server" AutoGenerateColumns="false" OnPreRender="dgDistItemOpeningStock_PreRender">
            <Columns>
                <asp:BoundColumn DataField="Item" HeaderText="Item" />
                <asp:BoundColumn DataField="ERPCode" HeaderText="Code" />
                <asp:BoundColumn DataField="Conversion" HeaderText="Conv." />
                <asp:BoundColumn DataField="Purchases" HeaderText="Purchases" Visible="false" />
                <asp:BoundColumn DataField="Sales" HeaderText="Sales" Visible="false" />
                <asp:BoundColumn DataField="Stock" HeaderText="Stock" Visible="false" />
                <asp:TemplateColumn>
                    <ItemTemplate>
                        <asp:TextBox ID="txtCases" runat="server" />
                        <asp:TextBox ID="txtBottles" runat="server" />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Opening" HeaderText="Opening" />
                <asp:BoundColumn DataField="ItemId" HeaderText="ItemId" />
                <asp:BoundColumn DataField="BPC" HeaderText="BPC" />
                <asp:BoundColumn DataField="ConvToBase" HeaderText="ConvToBase" />
                <asp:BoundColumn DataField="Loose" HeaderText="Loose" />
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" OnClick="btnUpdate_Click" />
        <asp:Label ID="lblSaveMessage" runat="server" />
    </form>
</body>
</html>
