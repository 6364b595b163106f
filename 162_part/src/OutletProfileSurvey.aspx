<%@ Page Language="C#" AutoEventWireup="true" Inherits="OutletProfileSurvey" %>
<!DOCTYPE html>
<html>
<head>
    <title>Outlet Profile Survey</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="divErrorMsg" runat="server" visible="false">
            <asp:Label ID="lblErrorMsg" runat="server" />
        </div>
        <div id="divMsg" runat="server">
            <asp:Label ID="lblOutleName" runat="server" />
            <asp:Label ID="lblDate" runat="server" />
            <asp:HiddenField ID="HfOutletId" runat="server" />
            <asp:HiddenField ID="HfLongLat" runat="server" />
            <table id="tblProfileSurvey" runat="server"></table>
            <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
            <asp:Label ID="lblFinalMessage" runat="server" />
        </div>
    </form>
</body>
</html>
