<%@ Page Language="C#" AutoEventWireup="false" Inherits="AddDistDivisionSalesman" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Division Salesman</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDisplay" runat="server" />
        <asp:RadioButton ID="rbtnSalesman" runat="server" GroupName="LinkTo" Text="Salesman" Checked="true" AutoPostBack="true" OnCheckedChanged="rbtnSalesman_CheckedChanged" />
        <asp:RadioButton ID="rbtnDivision" runat="server" GroupName="LinkTo" AutoPostBack="true" OnCheckedChanged="rbtnDivision_CheckedChanged" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:DropDownList ID="ddlDistributor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributor_SelectedIndexChanged" />
        <asp:Label ID="lblSalesman" runat="server" />
        <asp:DropDownList ID="ddlSalesman" runat="server" />
        <asp:CheckBox ID="chkAutoDumpMailer" runat="server" Text="Auto Dump Mailer" />
        <asp:CheckBox ID="chkAutoNewPartyMailer" runat="server" Text="Auto New Party Mailer" />
        <asp:Label ID="lblDivision" runat="server" />
        <asp:CheckBox ID="chkAll" runat="server" Text="All" AutoPostBack="true" OnCheckedChanged="chkAll_CheckedChanged" />
        <asp:ListBox ID="lbDivision" runat="server" SelectionMode="Multiple" />
        <asp:Button ID="btAdd" runat="server" Text="Update" />
        <asp:Button ID="btDelete" runat="server" Text="Delete" Visible="false" />
        <asp:Button ID="btCancel" runat="server" Text="Cancel" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblInsertMessage" runat="server" />
    </form>
</body>
</html>
