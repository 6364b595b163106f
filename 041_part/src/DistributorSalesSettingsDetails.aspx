<%@ Page Language="C#" AutoEventWireup="true" Inherits="DistributorSalesSettingsDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Sales Settings</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblDist" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" />
        Module Type <asp:DropDownList ID="ddlModuleType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlModuleType_SelectedIndexChanged" />
        File Type <asp:DropDownList ID="ddlFileType" runat="server" />
        Period <asp:DropDownList ID="ddlPeriod" runat="server" />
        Quantity Entered <asp:RadioButtonList ID="rbQtyEntered" runat="server" RepeatDirection="Horizontal" />
        Unit <asp:RadioButtonList ID="rbUnit" runat="server" RepeatDirection="Horizontal" />
        Granularity <asp:RadioButtonList ID="rbGranularity" runat="server" RepeatDirection="Horizontal" />
        Display <asp:RadioButtonList ID="rbDisplay" runat="server" RepeatDirection="Horizontal" />
        Purchase From <asp:RadioButtonList ID="rbPF" runat="server" RepeatDirection="Horizontal" />
        Display Screen <asp:RadioButtonList ID="rbDS" runat="server" RepeatDirection="Horizontal" />
        <asp:TextBox ID="txtAreaID" runat="server" Visible="false" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="errLabel" runat="server" />
    </form>
</body>
</html>
