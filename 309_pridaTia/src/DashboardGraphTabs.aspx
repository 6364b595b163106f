<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.DashboardGraphTabs" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Dashboard Graph Tabs</title>
    <script type="text/javascript">
        function MyFunction(url) { window.open(url, '_blank', 'status=no,width=410,height=160'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <table>
            <tr id="trAddNew" runat="server">
                <td>
                    <asp:LinkButton ID="btnNewLink" runat="server" Text="New" OnClick="btnNewLink_Click" />
                    <asp:LinkButton ID="btnChangeSequence" runat="server" Text="Change Sequence" OnClick="btnChangeSequence_Click" />
                    <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
                </td>
            </tr>
            <tr>
                <td id="tdTreeView" runat="server">
                    <div id="treeboxbox_tree" runat="server">
                        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
                            <ContentTemplate>
                                <asp:TreeView ID="TabTree" runat="server" OnSelectedNodeChanged="TabTree_SelectedNodeChanged" />
                            </ContentTemplate>
                        </asp:UpdatePanel>
                    </div>
                </td>
                <td id="tdList" runat="server" visible="false">
                    <asp:ListBox ID="lstTabSequence" runat="server" Rows="10" />
                    <asp:Button ID="btnUp" runat="server" Text="Up" OnClick="btnUp_Click" />
                    <asp:Button ID="btnDown" runat="server" Text="Down" OnClick="btnDown_Click" />
                    <asp:Button ID="btnSaveSeq" runat="server" Text="Save" OnClick="btnSaveSeq_Click" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
