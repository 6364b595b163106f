<%@ Page Language="C#" AutoEventWireup="true" Inherits="SchemeImpactReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Scheme Impact Report</title>
</head>
<body>
    <form id="form1" runat="server">
        From <asp:DropDownList ID="ddlFromMonth" runat="server" /> <asp:DropDownList ID="ddlFromYear" runat="server" />
        To <asp:DropDownList ID="ddlToMonth" runat="server" /> <asp:DropDownList ID="ddlToYear" runat="server" />
        <asp:CheckBox ID="chkIncludeChild" runat="server" Text="Include Child" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:ImageButton ID="btnExport" runat="server" AlternateText="Export" OnClick="btnExport_Click" />
        <span id="lblMessage" runat="server"></span>
        <asp:GridView ID="dgSchemeImpactReport" runat="server" AllowPaging="true" PageSize="20" OnPageIndexChanging="dgSchemeImpactReport_PageIndexChanging" />
    </form>
</body>
</html>
