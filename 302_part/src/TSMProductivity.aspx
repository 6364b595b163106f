<%@ Page Language="C#" AutoEventWireup="true" Inherits="TSMProductivity" %>
<!DOCTYPE html>
<html>
<head>
    <title>TSM Productivity</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlTSMName" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTSMName_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlMonth" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlMonth_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlYear" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlYear_SelectedIndexChanged" />
        Working days <asp:Label ID="lblCount" runat="server" />
        Misc. Unavailable <asp:TextBox ID="txtMiscUnavail" runat="server" />
        Planning Admin <asp:TextBox ID="txtPlanAdmin" runat="server" />
        Government Admin <asp:TextBox ID="txtGovtAdmin" runat="server" />
        Projects <asp:TextBox ID="txtProject" runat="server" />
        Sick <asp:TextBox ID="txtDaysSick" runat="server" />
        Training and Development <asp:TextBox ID="txtDaysTrainingDev" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
