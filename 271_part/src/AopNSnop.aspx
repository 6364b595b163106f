<%@ Page Language="C#" AutoEventWireup="true" Inherits="AopNSnop" %>
<!DOCTYPE html>
<html>
<head>
    <title>AOP and SNOP</title>
</head>
<body>
    <form id="form1" runat="server">
        Type :
        <asp:DropDownList ID="ddlType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlType_SelectedIndexChanged" />
        State :
        <asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged" />
        <asp:Label ID="lblCustomer" runat="server" Text="Customer :" />
        <asp:DropDownList ID="ddlCustomer" runat="server" />
        <asp:Label ID="lblQuarter" runat="server" Text="Quarter :" />
        <asp:DropDownList ID="ddlQuarter" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlQuarter_SelectedIndexChanged" />
        Year :
        <asp:TextBox ID="txtYear" runat="server" ReadOnly="true" />
        <asp:Button ID="btnCreateExcel" runat="server" Text="Create Excel" OnClick="btnCreateExcel_click" />
        <asp:Label ID="lblCreateMessage" runat="server" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import Excel" OnClick="btnImportExcel_click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:ListBox ID="lstImportMessage" runat="server" Visible="false" />
    </form>
</body>
</html>
