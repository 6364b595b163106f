<%@ Page Language="C#" AutoEventWireup="true" Inherits="OfflineEntry" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Offline Entry</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:RadioButtonList ID="rblSelection" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rblSelection_SelectedIndexChanged">
            <asp:ListItem Value="0" Text="Secondary Sales" Selected="True" />
            <asp:ListItem Value="1" Text="Tertiary Sales" />
        </asp:RadioButtonList>
        <asp:Label ID="lblDistUser" runat="server" />
        <asp:DropDownList ID="ddlDistUser" runat="server" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:Button ID="btnCreateExcel" runat="server" Text="Create Excel" OnClick="btnCreateExcel_click" />
        <asp:Button ID="btnDownload" runat="server" Text="Download" Enabled="false" OnClick="btnDownload_click" />
        <asp:Label ID="lblerrCreate" runat="server" />
        <asp:Label ID="lblMessageCreate" runat="server" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import Excel" OnClick="btnImportExcel_click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="errLbl" runat="server" />
    </form>
</body>
</html>
