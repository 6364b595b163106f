<%@ Page Language="C#" AutoEventWireup="false" CodeFile="OmronStockSalesReport.aspx.cs" Inherits="OmronStockSalesReport" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<%@ Register Assembly="prjGridNavigator" Namespace="Smile.net" TagPrefix="nav" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
    <title>Stock and Sales Report</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <table>
                    <tr>
                        <td><asp:Label ID="lblregion" runat="server" Text="Region" /></td>
                        <td>
                            <asp:DropDownList ID="ddlregion" runat="server" AutoPostBack="true"
                                OnSelectedIndexChanged="ddlregion_SelectedIndexChanged" />
                        </td>
                    </tr>
                    <tr>
                        <td><asp:Label ID="lblstate" runat="server" Text="State" /></td>
                        <td>
                            <asp:DropDownList ID="ddlstate" runat="server" AutoPostBack="true" Enabled="false"
                                OnSelectedIndexChanged="ddlstate_SelectedIndexChanged" />
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server"
                                ControlToValidate="ddlstate" InitialValue="Select State" ErrorMessage="*" />
                        </td>
                    </tr>
                    <tr>
                        <td><asp:Label ID="lblcity" runat="server" Text="City" /></td>
                        <td>
                            <asp:DropDownList ID="ddlcity" runat="server" AutoPostBack="true" Enabled="false"
                                OnSelectedIndexChanged="ddlcity_SelectedIndexChanged" />
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server"
                                ControlToValidate="ddlcity" InitialValue="Select City" ErrorMessage="*" />
                        </td>
                    </tr>
                    <tr>
                        <td colspan="2">
                            <asp:Label ID="errmsg" runat="server" ForeColor="Red" Visible="false"
                                Text="Please select Region, State and City" />
                        </td>
                    </tr>
                    <tr>
                        <td><asp:Label ID="lbldistributor" runat="server" Text="Distributor" /></td>
                        <td>
                            <asp:ListBox ID="ddldistributor" runat="server" SelectionMode="Multiple" AutoPostBack="true"
                                Enabled="false" OnSelectedIndexChanged="ddldistributor_SelectedIndexChanged" />
                        </td>
                    </tr>
                    <tr>
                        <td><asp:Label ID="Label1" runat="server" Text="Product" /></td>
                        <td>
                            <asp:ListBox ID="ddlproduct" runat="server" SelectionMode="Multiple" Enabled="false" />
                        </td>
                    </tr>
                    <tr>
                        <td><asp:Label ID="lblQuarter" runat="server" Text="Period" /></td>
                        <td>
                            <asp:TextBox ID="txtperiod" runat="server" />
                            <ajaxToolkit:CalendarExtender ID="CalendarExtenderO" runat="server"
                                TargetControlID="txtperiod" Format="MM-yyyy" />
                        </td>
                    </tr>
                </table>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Button ID="btnOk" runat="server" Text="OK" OnClick="btnOk_Click" />
        <asp:Button ID="Export" runat="server" Text="Export" Enabled="false" />
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Label ID="lblSaveMessage" runat="server" />
        <div id="DIV1" runat="server">
            <asp:DataGrid ID="dgItemGroup" runat="server" AllowPaging="true" AutoGenerateColumns="true" Visible="false">
                <PagerStyle Visible="false" />
            </asp:DataGrid>
        </div>
        <nav:DataGridNavigator ID="dgLeftNav" runat="server" OnCommand="dgLeftNav_Command" />
        <nav:DataGridNavigator ID="dgCenterNav" runat="server" OnCommand="dgCenterNav_Command" />
        <nav:DataGridNavigator ID="dgRightNav" runat="server" OnCommand="dgRightNav_Command" />
        <asp:ListBox ID="lbNodes" runat="server" Visible="false" />
    </form>
</body>
</html>
