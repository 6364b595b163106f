<%@ Page Language="C#" AutoEventWireup="true" Inherits="CustomerLinkExcel" %>
<!DOCTYPE html>
<html>
<head>
    <title>Customer Link Excel</title>
</head>
<body>
    <form id="Form1" runat="server" enctype="multipart/form-data">
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblSalesman" runat="server" />
        <asp:DropDownList ID="ddlSalesman" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSalesman_SelectedIndexChanged" />
        <asp:Button ID="btnCreateExcel" runat="server" Text="Create Excel" OnClick="btnCreateExcel_click" />
        <asp:Label ID="lblMessageCreate" runat="server" Text="Excel Sheet created Succesfully." Visible="false" />
        <asp:Label ID="lblerrCreate" runat="server" Text="Error while creating Excel Sheet." Visible="false" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import Excel" OnClick="btnImportExcel_click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="errLbl" runat="server" />
    </form>
</body>
</html>
