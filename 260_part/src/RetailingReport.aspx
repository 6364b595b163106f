<%@ Page Language="C#" AutoEventWireup="true" Inherits="RetailingReport" EnableSessionState="True" %>

<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="asp" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
    <link href="rptStyles.css" type="text/css" rel="Stylesheet" />
    <title>Quavilor</title>
</head>
<body>

    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server">
        </asp:ScriptManager>
        <div>
            <asp:Label ID="lblDistributor" runat="server" CssClass="label" Text="Distributor"></asp:Label>
            <asp:DropDownList ID="cmbDistributor" runat="server" CssClass="cmbField" Style="width: 135px">
            </asp:DropDownList>&nbsp;&nbsp;&nbsp;&nbsp;
            <asp:Label ID="lblFromDate" runat="server" CssClass="label" Text="FromDate"></asp:Label>
            <asp:TextBox ID="txtFromDate" runat="server" CssClass="txtField" Width="100px"></asp:TextBox>
            <asp:CalendarExtender ID="CalendarExtender1" runat="server" Format="yyyy-MM-dd" TargetControlID="txtFromDate">
            </asp:CalendarExtender>
            <asp:Label ID="Label2" runat="server" CssClass="label" Text="ToDate"></asp:Label>
            <asp:TextBox ID="txtToDate" runat="server" CssClass="txtField" Width="100px"></asp:TextBox>
            <asp:CalendarExtender ID="CalendarExtender2" runat="server" Format="yyyy-MM-dd" TargetControlID="txtToDate">
            </asp:CalendarExtender>
            &nbsp; &nbsp;&nbsp;&nbsp;
            <asp:Label ID="lblSegment" runat="server" CssClass="label" Text="Segment"></asp:Label>
            <asp:DropDownList ID="cmbSegment" runat="server" CssClass="cmbField" Style="width: 135px">
            </asp:DropDownList>
            &nbsp; &nbsp;&nbsp;&nbsp;
            <asp:Label ID="lblLicenceType" runat="server" CssClass="label" Text="LicenceType"></asp:Label>
            <asp:DropDownList ID="cmbLicType" runat="server" CssClass="cmbField" Style="width: 135px">
            </asp:DropDownList>
            &nbsp; &nbsp;&nbsp;&nbsp;
            <asp:Label ID="lblRptUOM" runat="server" CssClass="label" Text="Unit"></asp:Label>
            <asp:DropDownList ID="cmbRptUOM" runat="server" CssClass="cmbField" Style="width: 135px">
            </asp:DropDownList>
            &nbsp; &nbsp;
            <asp:Button ID="btnGenerate" runat="server" CssClass="button" Text="Generate" OnClick="btnGenerate_Click" />
            <asp:Button ID="btnExcel" runat="server" CssClass="button" Text="Generate Excel" Visible="False" />
        </div>
        &nbsp; &nbsp; &nbsp;<asp:Label ID="Label1" runat="server"></asp:Label>
    </form>
</body>
</html>
