<%@ Page Language="C#" AutoEventWireup="false" Inherits="ReportingCutOffDate" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Reporting Cut Off Date</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <table>
            <tr>
                <td>Apply reporting cut off</td>
                <td>
                    <asp:RadioButton ID="rbtYes" runat="server" Text="Yes" GroupName="Apply" AutoPostBack="true" OnCheckedChanged="rbtYes_CheckedChanged" />
                    <asp:RadioButton ID="rbtNo" runat="server" Text="No" GroupName="Apply" AutoPostBack="true" OnCheckedChanged="rbtNo_CheckedChanged" />
                </td>
            </tr>
            <tr id="trGlobalrep" runat="server">
                <td><asp:Label ID="lblGlobalrep" runat="server" Text="Global reporting cut off day" /></td>
                <td>
                    <asp:RadioButton ID="rbtYesGlobalcutoff" runat="server" Text="Yes" GroupName="Global" AutoPostBack="true" OnCheckedChanged="rbtYesGlobalcutoff_CheckedChanged" />
                    <asp:RadioButton ID="rbtNoGlobalcutoff" runat="server" Text="No" GroupName="Global" AutoPostBack="true" OnCheckedChanged="rbtNoGlobalcutoff_CheckedChanged" />
                </td>
            </tr>
            <tr id="trAllDealer" runat="server" visible="false">
                <td><asp:Label ID="lblAllDealers" runat="server" Text="Same day for all dealers" /></td>
                <td>
                    <asp:RadioButton ID="rbtYesAllDealers" runat="server" Text="Yes" GroupName="AllDealers" AutoPostBack="true" OnCheckedChanged="rbtYesAllDealers_CheckedChanged" />
                    <asp:RadioButton ID="rbtNoAllDealers" runat="server" Text="No" GroupName="AllDealers" AutoPostBack="true" OnCheckedChanged="rbtNoAllDealers_CheckedChanged" />
                    <asp:Label ID="lblDayOfMonth" runat="server" Text="Day of month" Visible="false" />
                    <asp:TextBox ID="txtDayOfMonth" runat="server" Visible="false" />
                </td>
            </tr>
            <tr id="trImposeAuto" runat="server" visible="false">
                <td><asp:Label ID="lblImposeAuto" runat="server" Text="Impose automatically" /></td>
                <td>
                    <asp:RadioButton ID="rbtYesImposeAuto" runat="server" Text="Yes" GroupName="ImposeAuto" AutoPostBack="true" OnCheckedChanged="rbtYesImposeAuto_CheckedChanged" />
                    <asp:RadioButton ID="rbtNoImposeAuto" runat="server" Text="No" GroupName="ImposeAuto" AutoPostBack="true" OnCheckedChanged="rbtNoImposeAuto_CheckedChanged" />
                </td>
            </tr>
        </table>
        <div id="divgvDealersInfo" runat="server" visible="false">
            <asp:GridView ID="gvDealersInfo" runat="server" AutoGenerateColumns="false" OnRowCommand="gvDealersInfo_RowCommand">
                <Columns>
                    <asp:BoundField DataField="Name" HeaderText="Distributor" />
                    <asp:TemplateField HeaderText="Day of month">
                        <ItemTemplate>
                            <asp:HiddenField ID="hfDistId" runat="server" Value='<%# Eval("Id") %>' />
                            <asp:TextBox ID="grdtxtDayOfMonth" runat="server" Text='<%# Eval("DayOfMonthForCutOff") %>' AutoPostBack="true" OnTextChanged="grdtxtDayOfMonth_TextChanged" />
                        </ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
        </div>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
