<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashboardDistributorGroupWiseReport" %>
<!DOCTYPE html>
<html>
<head>
    <title>Distributor Group Wise Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblDistributor" runat="server" />
        <asp:ListBox ID="lstDistributor" runat="server" SelectionMode="Multiple" />
        Year <asp:DropDownList ID="ddlYear" runat="server" />
        Unit <asp:DropDownList ID="ddlUnit" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
        <asp:HiddenField ID="DashboardDistributorGroupWiseReportId" runat="server" Value="0" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:GridView ID="GridView1" runat="server" AllowPaging="true" OnPageIndexChanging="OnPageIndexChanging" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:GridView ID="gvnested" runat="server" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
