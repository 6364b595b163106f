<%@ Control Language="C#" AutoEventWireup="false" Inherits="ProgressBar" %>
<asp:Label ID="lblProgress" runat="server" Visible="false" />
