<%@ Page Language="C#" AutoEventWireup="true" Inherits="AvailabilityAnalysis" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Availability Analysis</title>
</head>
<body>
    <form id="form1" runat="server">
        Row <asp:DropDownList ID="ddlRow" runat="server" />
        Criteria <asp:DropDownList ID="ddlCriteria" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCriteria_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlValue" runat="server" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClientClick="window.open('ViewAreaTreeImage.aspx?parentName=AvailabilityAnalysis&Id=&AreaId=' + encodeURIComponent(document.getElementById('txtAreaID').value), 'ViewAreaTreeImage', 'status=no,width=490,height=610,left=230,top=80'); return false;" />
        <asp:Button ID="btnAddCriteria" runat="server" Text="Add" OnClick="btnAddCriteria_Click" />
        <asp:Button ID="btnRemoveCriteria" runat="server" Text="Remove" OnClick="btnRemoveCriteria_Click" />
        <asp:ListBox ID="lstCriteria" runat="server" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="Export Excel" Enabled="false" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:DataGrid ID="dgReportGrid" runat="server" />
    </form>
</body>
</html>
