<%@ Page Language="C#" AutoEventWireup="true" Inherits="PriceListLinkingDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Price List Linking</title>
</head>
<body>
    <form id="form1" runat="server">
        Price List <asp:DropDownList ID="ddlPriceList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlPriceList_SelectedIndexChanged" />
        <asp:Label ID="lblApplicability" runat="server" />
        Group <asp:DropDownList ID="ddlGroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlGroup_SelectedIndexChanged" />
        <asp:Label ID="lblGroupValue" runat="server" />
        <asp:DropDownList ID="ddlGroupValue" runat="server" />
        <asp:TextBox ID="txtAreaName" runat="server" />
        <asp:TextBox ID="txtAreaID" runat="server" />
        <asp:LinkButton ID="MyLnkButton" runat="server" Text="Area" />
        From Date <asp:TextBox ID="txtFromDt" runat="server" />
        <asp:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtFromDt" Format="dd-MMM-yyyy" />
        To Date <asp:TextBox ID="txtToDt" runat="server" AutoPostBack="true" OnTextChanged="txtToDt_TextChanged" />
        <asp:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtToDt" Format="dd-MMM-yyyy" />
        <asp:CheckBox ID="chkToDate" runat="server" Text="Till date" AutoPostBack="true" OnCheckedChanged="chkToDate_CheckedChanged" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
