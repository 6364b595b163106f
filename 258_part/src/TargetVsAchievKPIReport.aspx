<%@ Page Language="C#" AutoEventWireup="true" Inherits="TargetVsAchievKPIReport" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Target Vs Achievement KPI</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblMsg" runat="server" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:TextBox ID="txtFromDt" runat="server" AutoPostBack="true" OnTextChanged="txtFromDt_TextChanged" />
        <asp:TextBox ID="txtToDt" runat="server" AutoPostBack="true" OnTextChanged="txtToDt_TextChanged" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:DropDownList ID="ddlDistributionLevel" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDistributionLevel_SelectedIndexChanged">
            <asp:ListItem Value="0">Select Distribution Level</asp:ListItem>
            <asp:ListItem Value="1">Distributor</asp:ListItem>
            <asp:ListItem Value="2">Salesman</asp:ListItem>
            <asp:ListItem Value="3">Party</asp:ListItem>
        </asp:DropDownList>
        <asp:DropDownList ID="ddlTargetOf" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTargetOf_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlClassification" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClassification_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlUOM" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUOM_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlTargetType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTargetType_SelectedIndexChanged" />
        <asp:DropDownList ID="ddlTargetName" runat="server" />
        <asp:RadioButtonList ID="rdoRowCol" runat="server">
            <asp:ListItem Value="0" Selected="True">Columns</asp:ListItem>
            <asp:ListItem Value="1">Rows</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Selected Record" Visible="false" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" OnClick="Export_Click" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" OnClick="Text_Click" />
        <asp:LinkButton ID="dgLeftNav" runat="server" Text="&lt;" OnCommand="dgLeftNav_Command" />
        <asp:LinkButton ID="dgCenterNav" runat="server" OnCommand="dgCenterNav_Command" />
        <asp:LinkButton ID="dgRightNav" runat="server" Text="&gt;" OnCommand="dgRightNav_Command" />
        <asp:DataGrid ID="dgReportGrid" runat="server" />
        <asp:Label ID="Label4" runat="server" />
    </form>
</body>
</html>
