<%@ Page Language="C#" AutoEventWireup="true" Inherits="ReportingCutOffDateStateMaster" %>
<%@ Register Assembly="Web" Namespace="Smile.net" TagPrefix="nav" %>
<!DOCTYPE html>
<html>
<head>
    <title>Reporting Cut Off Date State Master</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Label ID="lblBranch" runat="server" Text="Branch : " />
        <asp:DropDownList ID="ddlBranch" runat="server" />
        <asp:DropDownList ID="ddlDistributorGroup" runat="server" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" style="display:none" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="..." OnClick="MyLnkButton_Click" />
        <asp:TextBox ID="txtName" runat="server" />
        <asp:TextBox ID="txtAlias" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
        <asp:Button ID="Export" runat="server" Text="Export To Excel" Enabled="false" OnClick="Export_Click" />
        <asp:Button ID="Text" runat="server" Text="Export To Text" Enabled="false" OnClick="Text_Click" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
        <asp:TextBox ID="txtRCOD" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Label ID="lblSuccessMsg" runat="server" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:CheckBox ID="chkAll" runat="server" Text="All" AutoPostBack="true" Visible="false" OnCheckedChanged="chkAll_CheckedChanged" />
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" DataGridName="dgReportingCutOffDate" OnCommand="dgLeftNav_Command" />
        <asp:DataGrid ID="dgReportingCutOffDate" runat="server" AutoGenerateColumns="false" PagerStyle-Visible="false">
            <Columns>
                <asp:TemplateColumn HeaderText="Distributor">
                    <ItemTemplate>
                        <asp:CheckBox ID="chkbox" runat="server" Text='<%# Eval("Distributor") %>' />
                        <asp:Label ID="lblDistributorID" runat="server" Text='<%# Eval("DistributorId") %>' style="display:none" />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Cut Off Date">
                    <ItemTemplate>
                        <asp:Label ID="lblCutOffDate" runat="server" Text='<%# Eval("CutOffDate") %>' />
                    </ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" DataGridName="dgReportingCutOffDate" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" DataGridName="dgReportingCutOffDate" OnCommand="dgRightNav_Command" />
        <asp:DataGrid ID="dgReportingCutOffDateError" runat="server" />
    </form>
</body>
</html>
