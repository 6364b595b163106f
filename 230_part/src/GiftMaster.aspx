<%@ Page Language="C#" AutoEventWireup="true" Inherits="GiftMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Gift Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        Gift Name <asp:TextBox ID="txtName" runat="server" />
        <asp:Button ID="btSearch" runat="server" Text="Search" />
        <asp:Button ID="btReset" runat="server" Text="Reset" />
        <a href="#" onclick="window.open('GiftDetails.aspx?id=','GiftDetails','status=no,scrollbars=1,width=650,height=350,left=125,top=125');return false;">Add</a>
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgGiftMaster" />
        <asp:DataGrid ID="dgGiftMaster" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Gift Name">
                    <ItemTemplate><a href="#" onclick="window.open('GiftDetails.aspx?id=<%# HttpUtility.UrlEncode(Convert.ToString(Eval("ID"))) %>','GiftDetails','status=no,scrollbars=1,width=650,height=350,left=125,top=125');return false;"><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("GIFTNAME"))) %></a></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgGiftMaster" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgGiftMaster" />
    </form>
</body>
</html>
