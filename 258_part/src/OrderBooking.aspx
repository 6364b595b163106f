<%@ Page Language="C#" AutoEventWireup="true" Inherits="OrderBooking" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Order Booking</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblParty" runat="server" Text="Party" />
        <asp:DropDownList ID="ddlParty" runat="server" />
        <asp:Label ID="lblDt" runat="server" Text="Date" />
        <asp:TextBox ID="lblFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="lblFromDt" Format="dd-MMM-yyyy" />
        <asp:Button ID="btnInsert" runat="server" Text="Insert" OnClick="btnInsert_Click" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" />
        <div id="DIV1" runat="server">
            <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowDataBound="GridView1_RowDataBound">
                <Columns>
                    <asp:TemplateField HeaderText="Item">
                        <ItemTemplate><asp:DropDownList ID="ddlitem" runat="server" /></ItemTemplate>
                    </asp:TemplateField>
                    <asp:BoundField DataField="item" HeaderText="Item Name" />
                    <asp:BoundField DataField="stock" HeaderText="Stock" />
                </Columns>
            </asp:GridView>
        </div>
        <asp:Button ID="btnSave" runat="server" Text="Save" />
    </form>
</body>
</html>
