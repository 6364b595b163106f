<%@ Page Language="C#" AutoEventWireup="false" Inherits="EditTracker" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Edit Tracker</title>
    <script type="text/javascript">
        // The attachments chosen, by name: the page saves each under its name (hdnFiles).
        function FilesChosen(input) {
            var names = [];
            for (var i = 0; i < input.files.length; i++) names.push(input.files[i].name);
            document.getElementById('hdnFiles').value = names.join(',');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data" onchange="if (event.target.type == 'file') FilesChosen(event.target);">
        <asp:Label ID="lblMsg" runat="server" />
        <asp:PlaceHolder ID="PlaceHolder1" runat="server">
            <table id="tblDynamicLeft" runat="server"></table>
            <table id="tblDynamicRight" runat="server"></table>
            <div id="FilesDiv" runat="server"></div>
        </asp:PlaceHolder>
        <asp:HiddenField ID="hdnFiles" runat="server" />
        <asp:HiddenField ID="hdfExistedFiles" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
