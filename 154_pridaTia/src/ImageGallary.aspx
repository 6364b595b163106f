<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.ImageGallary" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Image Gallery</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <ul id="UlButtons" runat="server"></ul>
        <div id="divImage" runat="server"></div>
        <div id="ImageDetails" runat="server"></div>
        <input type="button" id="SetImage" runat="server" value="Set as Thumbnail" />
    </form>
</body>
</html>
