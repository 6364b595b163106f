<%@ Page Language="C#" AutoEventWireup="true" Inherits="WeeklyPlanExcel" %>
<!DOCTYPE html>
<html>
<head>
    <title>Weekly Plan Excel</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" /> <asp:DropDownList ID="ddlExecutive" runat="server" />
        Month <asp:DropDownList ID="ddlMonthName" runat="server" />
        Year <asp:DropDownList ID="ddlFinacialYear" runat="server" />
        <asp:Button ID="btnCreateBrandExcel" runat="server" OnClick="btnCreateBrandExcel_click" />
        <asp:Button ID="btnCreatePartyExcel" runat="server" OnClick="btnCreatePartyExcel_click" />
        <asp:Label ID="lblCreateMessage" runat="server" />
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnImportExcel" runat="server" Text="Import" OnClick="btnImportExcel_click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:ListBox ID="lstImportMessage" runat="server" Visible="false" />
    </form>
</body>
</html>
