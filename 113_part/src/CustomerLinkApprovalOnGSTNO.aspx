<%@ Page Language="C#" AutoEventWireup="true" Inherits="CustomerLinkApprovalOnGSTNO" %>
<!DOCTYPE html>
<html>
<head>
    <title>Customer Link Approval On GST No</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblState" runat="server" />
        <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
        <asp:Label ID="lblDistributor" runat="server" Text="Distributor :" />
        <asp:DropDownList ID="cmbDistributor" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" OnClick="btSearch_Click" />
        <asp:DataGrid ID="grdData" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Approve">
                    <ItemTemplate>
                        <asp:CheckBox ID="chkbox" runat="server" />
                        <asp:Label ID="lblID" runat="server" Text='<%# Eval("Id") %>' Visible="false" />
                        <asp:Label ID="lblTableName" runat="server" Text='<%# Eval("TableName") %>' Visible="false" />
                        <asp:Label ID="lblCustomerId" runat="server" Text='<%# Eval("CustomerId") %>' Visible="false" />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Distributor" HeaderText="Distributor" />
                <asp:BoundColumn DataField="Code" HeaderText="Code" />
                <asp:BoundColumn DataField="Name" HeaderText="Name" />
                <asp:BoundColumn DataField="DistAddress" HeaderText="Address" />
                <asp:BoundColumn DataField="DistLicenceType" HeaderText="Licence Type" />
                <asp:BoundColumn DataField="LicenceNo" HeaderText="GST No" />
                <asp:BoundColumn DataField="Party" HeaderText="Customer" />
                <asp:BoundColumn DataField="Address" HeaderText="Customer Address" />
                <asp:BoundColumn DataField="LicenceType" HeaderText="Customer Licence Type" />
                <asp:BoundColumn DataField="GSTNumber" HeaderText="Customer GST No" />
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnUpdate" runat="server" Text="Approve" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
