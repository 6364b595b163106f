<%@ Page Language="C#" AutoEventWireup="true" Inherits="HistoricalDataPosting" %>
<!DOCTYPE html>
<html>
<head>
    <title>Historical Data Posting</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblState" runat="server" />
        <asp:ListBox ID="chkState" runat="server" SelectionMode="Multiple" AutoPostBack="true" OnSelectedIndexChanged="chkState_SelectedIndexChanged" />
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:ListBox ID="chkDistributor" runat="server" SelectionMode="Multiple" />
        <asp:RadioButtonList ID="rblPosting" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rblPosting_SelectedIndexChanged">
            <asp:ListItem Value="1">Physical</asp:ListItem>
            <asp:ListItem Value="2">Historical</asp:ListItem>
        </asp:RadioButtonList>
        <asp:RadioButtonList ID="rblCutOff" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rblCutOff_SelectedIndexChanged">
            <asp:ListItem Value="1" Selected="True">Single</asp:ListItem>
            <asp:ListItem Value="2">Multiple</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Button ID="btnLoadCutOffDist" runat="server" Text="Load" OnClick="btnLoadCutOffDist_Click" />
        <asp:Label ID="lblFromMonthYear" runat="server" Text="From" />
        <asp:DropDownList ID="ddlFromMonth" runat="server" />
        <asp:DropDownList ID="ddlFromYear" runat="server" />
        <asp:Label ID="lblToMonthYear" runat="server" Text="To" />
        <asp:DropDownList ID="ddlToMonth" runat="server" />
        <asp:DropDownList ID="ddlToYear" runat="server" />
        <asp:GridView ID="grdHistoricalDataPosting" runat="server" AutoGenerateColumns="false" OnRowDataBound="grdHistoricalDataPosting_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="Id"><ItemTemplate><asp:Label ID="lblDistributorId" runat="server" Text='<%# Eval("DistributorId") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Distributor" HeaderText="Distributor" />
                <asp:TemplateField HeaderText="Cut Off Date"><ItemTemplate><asp:Label ID="lblCutOffDate" runat="server" Text='<%# Eval("CutOffDate") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Month"><ItemTemplate><asp:DropDownList ID="ddlMonths" runat="server" /><asp:Label ID="lblMessage" runat="server" /><asp:Label ID="lblError" runat="server" /></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblInfo" runat="server" />
        <asp:Label ID="lblerror" runat="server" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Button ID="btSubmit" runat="server" Text="Submit" OnClick="btSubmit_Click" />
        <asp:Button ID="btReset" runat="server" Text="Reset" OnClick="btReset_Click" />
    </form>
</body>
</html>
