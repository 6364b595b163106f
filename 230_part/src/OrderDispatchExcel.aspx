<%@ Page Language="C#" AutoEventWireup="true" Inherits="OrderDispatchExcel" %>

<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
    <title>Order Dispatch</title>
</head>
<body>
    <form id="Form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server">
    </asp:ScriptManager>
    <table>
        <tr>
            <td>
                <asp:Label ID="Label3" runat="server" Text="Distributor"></asp:Label>
            </td>
            <td>
                <asp:DropDownList ID="ddlStockSales" runat="server">
                </asp:DropDownList>
            </td>
        </tr>
        <tr>
            <td>
                <asp:Label ID="Label1" runat="server" Text="Date"></asp:Label>
            </td>
            <td>
                <asp:TextBox ID="txtToDate" runat="server"></asp:TextBox>
                <cc1:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtToDate"
                    Format="dd-MMM-yyyy">
                </cc1:CalendarExtender>
                <div id="divPeriodDate" runat="server">
                    To
                    <asp:TextBox ID="txtPeriodDate" runat="server"></asp:TextBox>
                    <cc1:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtPeriodDate"
                        Format="dd-MMM-yyyy">
                    </cc1:CalendarExtender>
                </div>
            </td>
        </tr>
        <tr>
            <td>
            </td>
            <td>
                <asp:RadioButtonList ID="rbtlLastOrAll" runat="server" AutoPostBack="True" RepeatDirection="Horizontal"
                    OnSelectedIndexChanged="rbtlLastOrAll_SelectedIndexChanged">
                    <asp:ListItem Value="0">On Date</asp:ListItem>
                    <asp:ListItem Value="1">Till Date</asp:ListItem>
                    <asp:ListItem Value="2">Period</asp:ListItem>
                </asp:RadioButtonList>
            </td>
        </tr>
        <tr>
            <td>
            </td>
            <td>
                <asp:Button ID="btnCreateExcel" runat="server" Text="Create Excel" OnClick="btnCreateExcel_Click" />
                <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
            </td>
        </tr>
        <tr>
            <td colspan="2">
                <asp:Label ID="lblMsg" runat="server"></asp:Label>
            </td>
        </tr>
        <tr>
            <td>
            </td>
            <td>
                <asp:FileUpload ID="FileUpload1" runat="server" />
                <asp:Button ID="btnImport" runat="server" Text="Import" OnClick="btnImport_Click" />
            </td>
        </tr>
    </table>
    </form>
</body>
</html>
