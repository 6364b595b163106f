<%@ Page Language="C#" AutoEventWireup="true" Inherits="UpdateGraphSetting" %>
<!DOCTYPE html>
<html>
<head>
    <title>Update Graph Setting</title>
</head>
<body>
    <form id="frmUpdateGraphSetting" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <table id="tblUpdateGraphSetting" runat="server">
            <tr>
                <td><asp:Label ID="lblClassification" runat="server" Text="Classification" /></td>
                <td><asp:DropDownList ID="ddlClassification" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClassification_SelectedValueChange" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblSubClassification" runat="server" Text="SubClassification" /></td>
                <td><asp:DropDownList ID="ddlSubClassification" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSubClassification_SelectedValueChange" /></td>
            </tr>
            <tr>
                <td>
                    <asp:Button ID="btnAddGroupValue" runat="server" Text="Add" OnClick="btnAddGraphParameter_Click" />
                    <asp:Button ID="btnRemoveGroupValue" runat="server" Text="Remove" OnClick="btnRemoveGraphParameter_Click" />
                </td>
                <td><asp:ListBox ID="lstGraphSettingKeys" runat="server" /></td>
            </tr>
        </table>
        <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        <asp:Label ID="lblErrorMsg" runat="server" />
    </form>
</body>
</html>
