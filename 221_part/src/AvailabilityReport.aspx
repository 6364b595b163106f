<%@ Page Language="C#" AutoEventWireup="true" Inherits="AvailabilityReport" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Availability Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:LinkButton ID="MyLnkButton" runat="server" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Label ID="lblLicence" runat="server" />
        <asp:GridView ID="grdLicense" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkboxLicense" runat="server" Text='<%# Eval("Name") %>' AutoPostBack="true" OnCheckedChanged="chkboxLicense_CheckedChanged" />
                        <asp:TextBox ID="txtLicense" runat="server" Text='<%# Eval("Id") %>' style="display:none" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        Outlets: <asp:Label ID="lblCount" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add To Favourites" OnClick="btnAddFavourite_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
