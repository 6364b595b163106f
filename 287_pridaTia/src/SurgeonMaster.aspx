<%@ Page Language="C#" AutoEventWireup="false" Inherits="pridaTia.SurgeonMaster" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Surgeon Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblName" runat="server" Text="Name" /> <asp:TextBox ID="txtName" runat="server" />
        <asp:Label ID="lblERPCode" runat="server" Text="ERP Code" /> <asp:TextBox ID="txtERPCode" runat="server" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" OnClick="MyLnkButton_Click" />
        <asp:TextBox ID="txtAreaName" runat="server" /> <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:DropDownList ID="ddlArea" runat="server" Visible="false" />
        <asp:Button ID="btnGo" runat="server" Text="Go" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" />
        <asp:Button ID="btnSelectedRecord" runat="server" Text="Refresh" style="display:none" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Visible="false" Enabled="false" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Visible="false" Enabled="false" />
        <div id="DIV1" runat="server">
            <asp:DataGrid ID="dgDistributors" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
                <Columns>
                    <asp:TemplateColumn HeaderText="Name">
                        <ItemTemplate><asp:LinkButton ID="lnkSurgeon" runat="server" CommandArgument='<%# DataBinder.Eval(Container.DataItem, "Id").ToString() %>' Text='<%# DataBinder.Eval(Container.DataItem, "SurgeonNAME") %>' /></ItemTemplate>
                    </asp:TemplateColumn>
                    <asp:BoundColumn DataField="ERPCODE" HeaderText="ERP Code" />
                    <asp:BoundColumn DataField="ContactNo" HeaderText="Contact No" />
                    <asp:BoundColumn DataField="EmailId" HeaderText="Email Id" />
                    <asp:BoundColumn DataField="Area" HeaderText="Area" />
                </Columns>
            </asp:DataGrid>
        </div>
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgDistributors" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgDistributors" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgDistributors" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
