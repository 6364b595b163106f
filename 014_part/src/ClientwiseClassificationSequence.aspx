<%@ Page Language="C#" AutoEventWireup="true" Inherits="ClientwiseClassificationSequence" %>
<!DOCTYPE html>
<html>
<head>
    <title>Classification Sequence</title>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr id="trMultiClientRow" runat="server">
                <td><asp:Label ID="lblName" runat="server" Text="Client" /></td>
                <td><asp:DropDownList ID="ddlClient" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClient_SelectedIndexChanged" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label1" runat="server" Text="Applicable For" /></td>
                <td>
                    <asp:DropDownList ID="ddlApplicableFor" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlApplicableFor_SelectedIndexChanged">
                        <asp:ListItem>Select Applicable For</asp:ListItem>
                        <asp:ListItem>PCUSTOMER</asp:ListItem>
                        <asp:ListItem>PITEM</asp:ListItem>
                        <asp:ListItem>PDISTRIBUTOR</asp:ListItem>
                    </asp:DropDownList>
                </td>
            </tr>
            <tr>
                <td><asp:Label ID="lblClassification" runat="server" Text="Classification" /></td>
                <td><asp:DropDownList ID="ddlClassification" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClassification_SelectedIndexChanged" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblAreaList" runat="server" Text="Values" /></td>
                <td>
                    <asp:ListBox ID="lstClassification" runat="server" Rows="10" />
                    <asp:Button ID="btnRowsUP" runat="server" Text="Up" OnClick="btnRowsUP_Click" />
                    <asp:Button ID="btnRowDown" runat="server" Text="Down" OnClick="btnRowDown_Click" />
                </td>
            </tr>
            <tr id="UpdateOrderByIndex" runat="server">
                <td><asp:Label ID="LblArrengeAt" runat="server" Text="Arrange At" /></td>
                <td><asp:TextBox ID="txtArrengeAT" runat="server" /> <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" /></td>
            </tr>
        </table>
        <asp:Label ID="lblSuccess" runat="server" />
        <asp:Label ID="lblErrorMessage" runat="server" />
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Button ID="btnUpdateOrder" runat="server" Text="Update Order" OnClick="btnUpdateOrder_Click" />
        <asp:Button ID="btnReset" runat="server" Text="Reset" OnClick="btnReset_Click" />
    </form>
</body>
</html>
