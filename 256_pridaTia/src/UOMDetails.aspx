<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.UOMDetails" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>UOM Details</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblHeading" runat="server" />
        <asp:Label ID="lblUOMDesc" runat="server" /> <asp:TextBox ID="txtUOMDesc" runat="server" />
        <asp:Label ID="lblConvToBase" runat="server" Text="Conversion To Base" /> <asp:Label ID="txtConvToBase" runat="server" />
        <asp:Label ID="lblUOMKey" runat="server" />
        <asp:DropDownList ID="ddlUOMKey" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUOMKey_SelectedIndexChanged" />
        <asp:Label ID="lblFormula" runat="server" Text="Formula" /> <asp:Label ID="txtFormula" runat="server" />
        <asp:Label ID="lblIsQuantity" runat="server" Text="Is Quantity" /> <asp:CheckBox ID="chkIsQuantity" runat="server" />
        <asp:Label ID="lblConvFormula" runat="server" Text="Conversion Formula" /> <asp:TextBox ID="txtConvFormula" runat="server" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
