<%@ Page Language="C#" AutoEventWireup="true" Inherits="DownloadSchemeTemplate" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Download Scheme Template</title>
    <script type="text/javascript">
        function checkAllScheme() {
            var all = document.getElementById('chkAllScheme').checked;
            var boxes = document.getElementById('chkScheme').getElementsByTagName('input');
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = all;
        }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblFromDate" runat="server" Text="From Date" />
        <asp:TextBox ID="txtFromDate" runat="server" />
        <asp:Label ID="lblToDate" runat="server" Text="To Date" />
        <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Label ID="lblArea" runat="server" Text="Area" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:Label ID="lblBrand" runat="server" Text="Brand" />
        <asp:ListBox ID="lstBrand" runat="server" SelectionMode="Multiple" />
        <asp:RadioButtonList ID="rblSchemeApplicable" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="1" Text="Distributor" />
            <asp:ListItem Value="2" Text="Customer" Selected="True" />
        </asp:RadioButtonList>
        <asp:Button ID="btnScheme" runat="server" Text="Show Schemes" OnClick="btnScheme_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:CheckBox ID="chkAllScheme" runat="server" Text="All" Visible="false" />
        <asp:CheckBoxList ID="chkScheme" runat="server" Visible="false" />
        <asp:Button ID="btnDownload" runat="server" Text="Download" Visible="false" OnClick="btnDownload_Click" />
    </form>
</body>
</html>
