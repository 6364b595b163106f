<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.frmValidateScheme" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Validate Scheme</title>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblState" runat="server" />
        <asp:DropDownList ID="ddlState" runat="server" />
        <asp:Label ID="lblFromDate" runat="server" Text="Month" />
        <asp:DropDownList ID="ddlMonth" runat="server" />
        <asp:Label ID="lblToDate" runat="server" Text="Year" />
        <asp:DropDownList ID="ddlYear" runat="server" />
        <asp:Button ID="btnGetSPR" runat="server" Text="Get SPR" OnClick="btnGetSPR_Click" />
        <asp:Label ID="lblState0" runat="server" Text="SPR : " />
        <asp:DropDownList ID="ddlSPR" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" Enabled="false" OnClick="btnUpdate_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:CheckBox ID="chkAll" runat="server" Text="Select All" Visible="false" AutoPostBack="true" OnCheckedChanged="chkAll_CheckedChanged" />
        <asp:DataGrid ID="grdControl" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Validate">
                    <ItemTemplate><asp:CheckBox ID="chkbox" runat="server" /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Id">
                    <ItemTemplate><asp:Label ID="lblID" runat="server" Text='<%# Eval("Id") %>' /></ItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="Name" HeaderText="Scheme" />
                <asp:BoundColumn DataField="FromDate" HeaderText="From Date" DataFormatString="{0:dd-MMM-yyyy}" />
                <asp:BoundColumn DataField="ToDate" HeaderText="To Date" DataFormatString="{0:dd-MMM-yyyy}" />
                <asp:TemplateColumn HeaderText="Validated On">
                    <ItemTemplate><asp:Label ID="lblValidatedOn" runat="server" Text='<%# Eval("ValidatedOn") %>' /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <asp:GridView ID="grdValidatedScheme" runat="server" />
    </form>
</body>
</html>
