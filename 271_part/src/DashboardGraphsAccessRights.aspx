<%@ Page Language="C#" AutoEventWireup="true" Inherits="DashboardGraphsAccessRights" %>
<!DOCTYPE html>
<html>
<head>
    <title>Dashboard Graphs Access Rights</title>
    <script type="text/javascript">
        function UserSelected(source, e) { document.getElementById('hdfAccessRightUserId').value = e.get_value(); }
        function CheckboxClicked(event) { }
        function MyFunction(url) { window.open(url, '_blank', 'status=no,width=500,height=300'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblUserType" runat="server" Text="User Type :" />
        <asp:DropDownList ID="ddlUserType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUserType_SelectedIndexChanged" />
        <asp:Label ID="lblUser" runat="server" Text="User :" />
        <asp:TextBox ID="txtAccessRightUser" runat="server" OnTextChanged="txtAccessRightUser_TextChanged" />
        <asp:AutoCompleteExtender ID="aceAccessRightUser" runat="server" TargetControlID="txtAccessRightUser" ServicePath="Customer_history.asmx" ServiceMethod="GetUserName" UseContextKey="true" MinimumPrefixLength="1" OnClientItemSelected="UserSelected" />
        <asp:TextBoxWatermarkExtender ID="TextBoxWatermarkExtender1" runat="server" TargetControlID="txtAccessRightUser" WatermarkText="Type a user's name" />
        <asp:HiddenField ID="hdfAccessRightUserId" runat="server" />
        <asp:Label ID="lblMessage" runat="server" ForeColor="Red" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <table id="tblTreeView" runat="server" visible="false">
            <tr id="trAddNew" runat="server" visible="false">
                <td><asp:LinkButton ID="btnNewLink" runat="server" Text="Add New" OnClick="btnNewLink_Click" /></td>
            </tr>
            <tr>
                <td id="tdTreeView" runat="server">
                    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
                        <ContentTemplate>
                            <div id="treeboxbox_tree" runat="server" style="display:none">
                                <asp:TreeView ID="TabTree" runat="server" ShowCheckBoxes="All" OnSelectedNodeChanged="TabTree_SelectedNodeChanged" />
                            </div>
                        </ContentTemplate>
                    </asp:UpdatePanel>
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
