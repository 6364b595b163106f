<%@ Page Language="C#" AutoEventWireup="true" Inherits="TsmRouteLink" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>TSM Route Link</title>
</head>
<body>
    <form id="form1" runat="server">
        TSM: <asp:DropDownList ID="ddlTsm" runat="server" />
        <asp:Label ID="lblMonthYear" runat="server" Text="Month Year:" />
        <asp:DropDownList ID="ddlMonthYear" runat="server" />
        <asp:RadioButtonList ID="rblFormat" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rblFormat_SelectedIndexChanged">
            <asp:ListItem Text="Date wise" Value="0" Selected="True" />
            <asp:ListItem Text="Day of week" Value="1" />
        </asp:RadioButtonList>
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Label ID="errLabel" runat="server" />
        <asp:Label ID="confirmLabel" runat="server" />
        <asp:Panel ID="pnlDateWise" runat="server">
            <asp:GridView ID="grdDateWise" runat="server" AutoGenerateColumns="false" OnRowDataBound="GridView1_RowDataBound">
                <Columns>
                    <asp:BoundField DataField="Date" HeaderText="Date" />
                    <asp:TemplateField HeaderText="Survey">
                        <ItemTemplate><asp:DropDownList ID="ddlSurvey" runat="server" /></ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
        </asp:Panel>
        <asp:Panel ID="pnlDayofWeek" runat="server" Visible="false">
            <asp:GridView ID="grdDayOfWeek" runat="server" AutoGenerateColumns="false" OnRowDataBound="grdDayOfWeek_RowDataBound">
                <Columns>
                    <asp:BoundField DataField="Day" HeaderText="Day" />
                    <asp:BoundField DataField="dayName" HeaderText="Day name" />
                    <asp:TemplateField HeaderText="Survey">
                        <ItemTemplate><asp:DropDownList ID="ddlSurvey" runat="server" /></ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
        </asp:Panel>
    </form>
</body>
</html>
