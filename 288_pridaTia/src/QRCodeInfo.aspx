<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.QRCodeInfo" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>QR Code Information</title>
</head>
<body>
    <form id="frmQRCodeInfo" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlCity" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCity_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlAssetType" runat="server" />
        <asp:DropDownList ID="ddlStatus" runat="server">
            <asp:ListItem Text="Allocated" Value="0" />
            <asp:ListItem Text="Unallocated" Value="1" />
        </asp:DropDownList>
        <asp:DropDownList ID="ddlSalesman" runat="server" OnSelectedIndexChanged="ddlSalesman_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlQRCode" runat="server">
            <asp:ListItem Text="All" Value="0" />
            <asp:ListItem Text="Generated" Value="1" />
            <asp:ListItem Text="Not Generated" Value="2" />
        </asp:DropDownList>
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate QR Code" Visible="false" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" style="display:none" OnClick="btnSelectedRecord_Click" />
        <asp:ImageButton ID="btnExport" runat="server" AlternateText="Export" Visible="false" OnClick="btnExport_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <div id="idQRCodelist" runat="server">
            <asp:GridView ID="dgAssetMaster" runat="server" AutoGenerateColumns="false" AllowPaging="true" OnPageIndexChanging="dgAssetMaster_PageIndexChanging">
                <Columns>
                    <asp:TemplateField>
                        <HeaderTemplate><asp:CheckBox ID="IsSelectAll" runat="server" AutoPostBack="true" OnCheckedChanged="IsSelectAll_CheckedChanged" /></HeaderTemplate>
                        <ItemTemplate>
                            <asp:CheckBox ID="chkIsSelect" runat="server" OnCheckedChanged="chkIsSelect_CheckedChanged" />
                            <asp:HiddenField ID="hfId" runat="server" Value='<%# Eval("Id") %>' />
                        </ItemTemplate>
                    </asp:TemplateField>
                    <asp:BoundField DataField="Party" HeaderText="Party" />
                    <asp:BoundField DataField="RouteName" HeaderText="Route" />
                    <asp:BoundField DataField="AssetNo" HeaderText="Asset No" />
                    <asp:BoundField DataField="AssetName" HeaderText="Asset Name" />
                    <asp:BoundField DataField="State" HeaderText="State" />
                    <asp:BoundField DataField="City" HeaderText="City" />
                    <asp:BoundField DataField="SalesRepresantative" HeaderText="Sales Representative" />
                    <asp:BoundField DataField="AllocatedDate" HeaderText="Allocated Date" />
                    <asp:BoundField DataField="QRCodeGeneratedDate" HeaderText="QR Code Generated Date" />
                    <asp:BoundField DataField="Civil/CSD" HeaderText="Civil/CSD" />
                    <asp:BoundField DataField="WallBay Description" HeaderText="Wall Bay Description" />
                </Columns>
            </asp:GridView>
        </div>
    </form>
</body>
</html>
