<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorSignOff" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Sign Off</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Button ID="btnFetchDist" runat="server" Text="Fetch Distributors" OnClick="btnFetchDist_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:CheckBox ID="chkAllDistributor" runat="server" Text="Select All" Visible="false" AutoPostBack="true" OnCheckedChanged="chkAllDistributor_CheckedChanged" />
        <asp:DataGrid ID="grdDistributor" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkbox" runat="server" />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Id">
                    <ItemTemplate>
                        <asp:Label ID="lblID" runat="server" Text='<%# Eval("id") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="name" HeaderText="Distributor" />
                <asp:BoundColumn DataField="SignOffDatetime" HeaderText="Sign Off Date Time" />
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnUpdate" runat="server" Text="Sign Off" Enabled="false" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
