<%@ Page Language="C#" AutoEventWireup="true" Inherits="SecondarySaleComparision" %>
<!DOCTYPE html>
<html>
<head>
    <title>Secondary Sale Comparison</title>
    <script type="text/javascript">
        // Shows or hides the distributor rows under a state's row (grid 1 or 2).
        function Toggle(img, row, grid) {
            var tr = document.getElementById('GridView' + grid).rows[row];
            var show = img.src.indexOf('plus.gif') >= 0;
            img.src = show ? 'minus.gif' : 'plus.gif';
            for (tr = tr.nextElementSibling; tr && !tr.querySelector('img'); tr = tr.nextElementSibling)
                tr.style.display = show ? '' : 'none';
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblToDt" runat="server" />
        <asp:TextBox ID="txtNoOfDays" runat="server" />
        <asp:Button ID="btnDisplay" runat="server" Text="Display" OnClick="btnDisplay_Click" />
        <asp:Button ID="btnExcel" runat="server" Text="Excel" Enabled="false" OnClick="btnExcel_Click" />
        <asp:Button ID="btnText" runat="server" Text="Text" Enabled="false" OnClick="btnText_Click" />
        <asp:Button ID="btnAddFavourite" runat="server" Text="Add to Favourite" Enabled="false" OnClick="btnAddFavourite_Click" />
        <asp:Label ID="lblRecentCriteria" runat="server" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:GridView ID="GridView1" runat="server" OnRowDataBound="GridView1_RowDataBound" />
        <asp:GridView ID="GridView2" runat="server" OnRowDataBound="GridView2_RowDataBound" />
    </form>
</body>
</html>
