<%@ Page Language="C#" AutoEventWireup="true" Inherits="LastThreeMonthAvgSaleAndStock" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Last Three Months Average Sale</title>
</head>
<body>
    <form id="frmLastAvgSaleAndStock" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClientClick="window.open('ViewAreaTreeImage.aspx?parentName=LastThreeMonthAvgSaleAndStock&Id=&AreaId=' + encodeURIComponent(document.getElementById('txtAreaID').value), 'ViewAreaTreeImage', 'status=no,width=490,height=610,left=230,top=80'); return false;" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:CheckBox ID="chkOwnedBrand" runat="server" Text="Owned Brand" Checked="true" AutoPostBack="true" OnCheckedChanged="chkOwnedBrand_CheckedChanged" />
        <asp:Label ID="lblBrand" runat="server" Text="Brand" />
        <asp:ListBox ID="lstBrand" runat="server" SelectionMode="Multiple" />
        <asp:Label ID="lblMonthYear" runat="server" Text="Month Year :" />
        <asp:DropDownList ID="ddlMonthYear" runat="server" />
        <asp:RadioButtonList ID="rdoSalesAndStock" runat="server">
            <asp:ListItem Value="0" Text="Sales" Selected="True" />
            <asp:ListItem Value="1" Text="Stock" />
        </asp:RadioButtonList>
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:ImageButton ID="btnExport" runat="server" AlternateText="Export" OnClick="btnExport_Click" />
        <asp:LinkButton ID="lnkBtnFavoutrite" runat="server" Text="Add to Favourite" OnClick="lnkBtnFavoutrite_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblTable" runat="server" />
    </form>
</body>
</html>
