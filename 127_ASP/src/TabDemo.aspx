<%@ Page Language="C#" AutoEventWireup="true" Inherits="TabDemo" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Tab Demo</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ToolkitScriptManager ID="ToolkitScriptManager1" runat="server" />
        <asp:TabContainer ID="TabContainer1" runat="server">
            <asp:TabPanel ID="TabPanel1" runat="server" HeaderText="Tab 1">
                <ContentTemplate>First tab</ContentTemplate>
            </asp:TabPanel>
            <asp:TabPanel ID="TabPanel2" runat="server" HeaderText="Tab 2">
                <ContentTemplate>Second tab</ContentTemplate>
            </asp:TabPanel>
        </asp:TabContainer>
    </form>
</body>
</html>
