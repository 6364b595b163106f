<%@ Page Language="C#" AutoEventWireup="true" Inherits="PODMaster" %>
<!DOCTYPE html>
<html>
<head>
    <title>POD Master</title>
    <script type="text/javascript">
        function popup(url) { window.open(url, '_blank', 'status=no,scrollbars=1,width=800,height=500'); }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:RadioButton ID="rbtnInvoice" runat="server" GroupName="POD" Text="Invoice" Checked="true" />
        <asp:RadioButton ID="rbtnClaim" runat="server" GroupName="POD" Text="Claim" />
        <asp:RadioButton ID="rbtnYetToBeUploaded" runat="server" GroupName="Upload" Text="Yet To Be Uploaded" Checked="true" />
        <asp:RadioButton ID="rbtnUploaded" runat="server" GroupName="Upload" Text="Uploaded" />
        <asp:RadioButton ID="rbtnAlreadyUploaded" runat="server" GroupName="Upload" Text="Already Uploaded" />
        From <asp:TextBox ID="txtFromDate" runat="server" />
        To <asp:TextBox ID="txtToDate" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Record" OnClick="btnSelectedRecord_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:DataGrid ID="dgPOD" runat="server" />
        <asp:Label ID="lblReport" runat="server" />
    </form>
</body>
</html>
