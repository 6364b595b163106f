<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="Espirit.master" Inherits="DashboardCurrentStatus" Title="Dashboard Current Status" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
</asp:Content>
