<%@ Page Language="C#" AutoEventWireup="true" Inherits="TriggerTrial" %>
<!DOCTYPE html>
<html>
<head>
    <title>Trigger Trial</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="uiPageTime" runat="server" />
        <asp:UpdatePanel ID="update" runat="server" UpdateMode="Conditional">
            <Triggers>
                <asp:AsyncPostBackTrigger ControlID="uiAsynch" EventName="Click" />
            </Triggers>
            <ContentTemplate>
                <asp:Label ID="uiTime" runat="server" />
                <asp:Button ID="uiInternalButton" runat="server" Text="Internal" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Button ID="uiAsynch" runat="server" Text="Asynchronous" />
        <asp:Button ID="uiPostback" runat="server" Text="Postback" />
    </form>
</body>
</html>
