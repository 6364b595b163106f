<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.RouteOutletDetails" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="HEAD1" runat="server">
    <title>Route Outlet Details</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="Scriptmanager3" runat="server" />
        <asp:Label ID="lblMode" runat="server" />
        <asp:Label ID="lblRoute" runat="server" Text="Route :" />
        <asp:DropDownList ID="ddlRoute" runat="server" />
        <asp:Label ID="lblExecutive" runat="server" />
        <asp:DropDownList ID="ddlExecutive" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlExecutive_SelectedIndexChanged" />
        <asp:GridView ID="gvEmp" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:CheckBox ID="chkSelect" runat="server" />
                        <asp:HiddenField ID="CustomerId" runat="server" Value='<%# Eval("CustomerId") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="Party" HeaderText="Outlet" />
            </Columns>
        </asp:GridView>
        <asp:Label ID="errLabel" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Save" Enabled="false" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" Enabled="false" OnClick="btnDelete_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
