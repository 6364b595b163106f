<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.IFIApprovedDataApplicableForValidation" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>IFI Approved Data Applicable For Validation</title>
    <style>.hidden { display: none; }</style>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Button ID="btnGetDistributors" runat="server" Text="Get Distributors" OnClick="btnGetDistributors_Click" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowCommand="GridView1_RowCommand">
            <Columns>
                <asp:TemplateField HeaderText="Log Id">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkLogId" runat="server" CommandName="SelectLogId" CommandArgument='<%# Eval("LogId") %>' Text='<%# Eval("LogId") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="Distributor" HeaderText="Distributor" />
                <asp:BoundField DataField="Read On" HeaderText="Read On" />
                <asp:BoundField DataField="Lines" HeaderText="Lines" />
                <asp:BoundField DataField="Validation" HeaderText="Validation" />
                <asp:TemplateField HeaderText="Action">
                    <ItemTemplate>
                        <asp:DropDownList ID="ddlAction" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlAction_SelectedIndexChanged">
                            <asp:ListItem Value="NULL">Select</asp:ListItem>
                            <asp:ListItem Value="Approved">Approved</asp:ListItem>
                            <asp:ListItem Value="Rejected">Rejected</asp:ListItem>
                        </asp:DropDownList>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Remark">
                    <ItemTemplate>
                        <asp:TextBox ID="txtRemark" runat="server" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:HiddenField ID="hfDataSaved" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" CssClass="btn" OnClick="btnSave_Click" />
    </form>
</body>
</html>
