<%@ Page Language="C#" AutoEventWireup="true" Inherits="SchemeUploadDate" %>
<!DOCTYPE html>
<html>
<head>
    <title>Scheme Upload Date</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Label ID="lblState" runat="server" />
        <asp:DropDownList ID="ddlState" runat="server" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:Button ID="btnGetSPR" runat="server" Text="Get SPR" OnClick="btnGetSPR_Click" />
        <asp:DropDownList ID="ddlSPR" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:DataGrid ID="grdControl" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Id"><ItemTemplate><asp:Label ID="lblID" runat="server" Text='<%# Eval("Id") %>' /></ItemTemplate></asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Scheme"><ItemTemplate><asp:Label ID="lblName" runat="server" Text='<%# Eval("Name") %>' /></ItemTemplate></asp:TemplateColumn>
                <asp:BoundColumn DataField="ToDate" HeaderText="To Date" DataFormatString="{0:dd-MMM-yyyy}" />
                <asp:TemplateColumn HeaderText="Uploaded On"><ItemTemplate><asp:TextBox ID="txtValidatedOn" runat="server" Text='<%# Eval("UploadedOn", "{0:dd-MMM-yyyy}") %>' /></ItemTemplate></asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" OnClick="btnUpdate_Click" />
    </form>
</body>
</html>
