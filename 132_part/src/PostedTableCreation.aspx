<%@ Page Language="C#" AutoEventWireup="true" Inherits="PostedTableCreation" %>
<%@ Register Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" TagPrefix="uc" TagName="RedirectToLogin" %>
<!DOCTYPE html>
<html>
<head>
    <title>Posted Table Creation</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:DropDownList ID="ddlTableName" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTableName_SelectedIndexChanged" />
        <table>
            <tr>
                <td id="displayTd" runat="server" style="display:none">
                    <asp:TextBox ID="txtFromDt" runat="server" OnTextChanged="txtFromDt_TextChanged" />
                    <asp:TextBox ID="txtToDt" runat="server" OnTextChanged="txtToDt_TextChanged" />
                </td>
            </tr>
        </table>
        <asp:Button ID="btnCreateTable" runat="server" Text="Create Table" OnClick="btnCreateTable_Click" />
        <asp:Label ID="lblErrortMessage" runat="server" />
    </form>
</body>
</html>
