<%@ Page Language="C#" AutoEventWireup="true" Inherits="SchemeRevert" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Scheme Revert</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblState" runat="server" Text="State : " />
        <asp:DropDownList ID="ddlState" runat="server" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:Button ID="btnGetSPR" runat="server" Text="Get SPR" OnClick="btnGetSPR_Click" />
        <asp:DropDownList ID="ddlSPR" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:CheckBox ID="chkAll" runat="server" Text="Select All" Visible="false" AutoPostBack="true" OnCheckedChanged="chkAll_CheckedChanged" />
        <asp:DataGrid ID="grdControl" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Revert">
                    <ItemTemplate><asp:CheckBox ID="chkbox" runat="server" /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Id">
                    <ItemTemplate><asp:Label ID="lblID" runat="server" Text='<%# Eval("Id") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Name" HeaderText="Name" />
                <asp:BoundColumn DataField="FromDate" HeaderText="From Date" DataFormatString="{0:dd-MMM-yyyy}" />
                <asp:BoundColumn DataField="ToDate" HeaderText="To Date" DataFormatString="{0:dd-MMM-yyyy}" />
                <asp:TemplateColumn HeaderText="Uploaded On">
                    <ItemTemplate><asp:Label ID="lblUploadedOn" runat="server" Text='<%# Eval("UploadedOnNew") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Remarks">
                    <ItemTemplate><asp:Label ID="lblRemarks" runat="server" Text='<%# Eval("Remarks") %>' /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnUpdate" runat="server" Text="Revert" Enabled="false" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
