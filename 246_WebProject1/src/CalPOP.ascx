<%@ Control Language="C#" AutoEventWireup="true" Inherits="WebProject1.CalPOP" %>
<asp:TextBox ID="CalPOPtxtBox" runat="server" />
