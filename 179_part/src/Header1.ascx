<%@ Control Language="C#" AutoEventWireup="false" Inherits="Header1" %>
<%@ Register Assembly="skmMenu" Namespace="skmMenu" TagPrefix="skm" %>
<skm:Menu ID="Menu2" runat="server" />
<skm:Menu ID="Menu3" runat="server" />
<skm:Menu ID="Menu4" runat="server" />
<skm:Menu ID="Menu5" runat="server" />
<asp:LinkButton ID="lnk" runat="server" Text="Logout" />
