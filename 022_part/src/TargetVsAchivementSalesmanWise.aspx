<%@ Page Language="C#" AutoEventWireup="true" Inherits="TargetVsAchivementSalesmanWise" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Target Vs Achievement Salesman Wise</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="Scriptmanager2" runat="server" />
        <asp:LinkButton ID="btnAddFavourite" runat="server" Text="Add To Favourites" OnClick="btnAddFavourite_Click" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <asp:Label ID="lblUser" runat="server" />
                <asp:DropDownList ID="cmbUser" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbUser_SelectedIndexChanged" />
                <asp:Label ID="lblBrand" runat="server" />
                <asp:DropDownList ID="cmbBrand" runat="server" />
                <asp:Label ID="lblCustClass" runat="server" />
                <asp:DropDownList ID="cmbCustomerClass" runat="server" />
                <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" />
                <asp:TextBox ID="txtAreaName" runat="server" />
                <asp:TextBox ID="txtAreaID" runat="server" />
                <asp:Label ID="lblOctroiZone" runat="server" />
                <asp:DropDownList ID="cmbOctroiZone" runat="server" />
                <asp:Label ID="lblDivision" runat="server" />
                <asp:DropDownList ID="cmbDivision" runat="server" />
                <asp:Label ID="lblMonth" runat="server" Text="Month :" />
                <asp:DropDownList ID="ddlMonth" runat="server" />
                <asp:Label ID="lblYear" runat="server" Text="Year :" />
                <asp:DropDownList ID="ddlYear" runat="server" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export To Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="Label1" runat="server" />
    </form>
</body>
</html>
