<%@ Page Language="C#" AutoEventWireup="false" Inherits="NewPlacementDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Placement Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblDistillery" runat="server" Text="Distillery" />
        <asp:DropDownList ID="ddlDistillery" runat="server" />
        <asp:Label ID="lblDate" runat="server" Text="Date" />
        <asp:TextBox ID="txtDate" runat="server" />
        <asp:Label ID="lblRemark" runat="server" Text="Remark" />
        <asp:TextBox ID="txtRemark" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" />
        <asp:Label ID="lblItem" runat="server" Text="Item" />
        <asp:DropDownList ID="ddlItem" runat="server" />
        <asp:Label ID="lblCases" runat="server" Text="Cases" />
        <asp:TextBox ID="txtCases" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:GridView ID="gvDetail" runat="server" AutoGenerateColumns="false" OnRowDataBound="gvDetail_RowDataBound">
            <Columns>
                <asp:BoundField DataField="itemname" HeaderText="Item" />
                <asp:BoundField DataField="cases" HeaderText="Cases" />
                <asp:TemplateField HeaderText="Placed">
                    <ItemTemplate><asp:TextBox ID="txtPlacedCase" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="itemid" HeaderText="Item Id" />
            </Columns>
        </asp:GridView>
        <input type="button" id="btnClose" value="Close" onclick="window.close();" />
    </form>
</body>
</html>
