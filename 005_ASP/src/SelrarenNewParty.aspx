<%@ Page Language="C#" AutoEventWireup="false" Inherits="SelrarenNewParty" %>
<%@ Register TagPrefix="nav" Namespace="Smile.net" Assembly="Web" %>
<!DOCTYPE html>
<html>
<head>
    <title>New Party</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblName" runat="server" Text="User" />
        <asp:DropDownList ID="ddlUserName" runat="server" DataTextField="Name" DataValueField="Id" AutoPostBack="true" OnSelectedIndexChanged="ddlUserName_SelectedIndexChanged" />
        <asp:Label ID="lblRoute" runat="server" Text="Route" />
        <asp:DropDownList ID="ddlRoute" runat="server" DataTextField="Name" DataValueField="ID" />
        <asp:Label ID="Label2" runat="server" Text="Type" />
        <asp:RadioButtonList ID="rbnType" runat="server">
            <asp:ListItem Selected="True">Not Linked</asp:ListItem>
            <asp:ListItem>Linked</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Label ID="Label1" runat="server" Text="Export" />
        <asp:DropDownList ID="ddlExport" runat="server">
            <asp:ListItem>Excel</asp:ListItem>
            <asp:ListItem>Text</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnDownload" runat="server" Text="Download" OnClick="btnDownload_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <div id="DIV1" runat="server">
            <nav:DataGridNavigator ID="DataGridNavigator1" runat="server" DataGridName="dgSelrarenNewParty" />
            <asp:DataGrid ID="dgSelrarenNewParty" runat="server" AutoGenerateColumns="false"
                OnPageIndexChanged="dgSelrarenNewParty_PageIndexChanged" OnItemDataBound="dgSelrarenNewParty_ItemDataBound">
                <Columns>
                    <asp:BoundColumn DataField="outletName" HeaderText="Outlet" />
                    <asp:BoundColumn DataField="ownersName" HeaderText="Owner" />
                    <asp:BoundColumn DataField="contactNumber" HeaderText="Contact Number" />
                    <asp:BoundColumn DataField="outletAddress" HeaderText="Address" />
                    <asp:BoundColumn DataField="Name" HeaderText="Route" />
                    <asp:TemplateColumn HeaderText="Image">
                        <ItemTemplate><asp:Label ID="lblImage" runat="server" Visible="false" Text='<%# Eval("image") %>' /></ItemTemplate>
                    </asp:TemplateColumn>
                    <asp:BoundColumn DataField="remark" HeaderText="Remark" />
                    <asp:BoundColumn DataField="addedon" HeaderText="Added On" />
                    <asp:BoundColumn DataField="targetId" HeaderText="Linked To" />
                </Columns>
            </asp:DataGrid>
            <nav:DataGridNavigator ID="DataGridNavigator2" runat="server" DataGridName="dgSelrarenNewParty" />
            <nav:DataGridNavigator ID="DataGridNavigator3" runat="server" DataGridName="dgSelrarenNewParty" />
        </div>
    </form>
</body>
</html>
