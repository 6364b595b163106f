<%@ Page Language="C#" AutoEventWireup="true" CodeFile="ImportCustomerClass.aspx.8f741104.hevscjeo.cs" Inherits="ImportCustomerClass" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">

<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
    <title>Import Customer Class</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            <asp:Label ID="Label1" runat="server" Text="Select File"></asp:Label>
            <asp:FileUpload ID="FileUpload1" runat="server" />
            <asp:Button ID="btnExcelToDB" runat="server" Text="Import" OnClick="btnExcelToDB_Click" />
            <br />
            <asp:Label ID="lblErrorMsg" runat="server"></asp:Label>
        </div>
    </form>
</body>
</html>
