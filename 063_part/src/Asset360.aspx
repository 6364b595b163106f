<%@ Page Language="C#" AutoEventWireup="true" Inherits="Asset360" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Asset 360</title></head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:Label ID="lblAssetType" runat="server" />
        <asp:Image ID="imgUpload" runat="server" Visible="false" />
        <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="QR Code" OnClick="ImageButton1_Click" />
        <asp:ImageButton ID="ImageBtnGallary" runat="server" AlternateText="Gallery" OnClick="ImageBtnGallary_Click" />
        <input type="file" name="fuAssetImages" multiple="multiple" />
        <asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="Upload" />
        <asp:Table ID="tblAssetDetails" runat="server" />
        <asp:GridView ID="gvAssetAllocationHistory" runat="server" AutoGenerateColumns="true" OnRowDataBound="gvAssetAllocationHistory_RowDataBound" />
    </form>
</body>
</html>
