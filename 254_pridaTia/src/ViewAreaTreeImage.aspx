<%@ Page Language="C#" AutoEventWireup="true" Inherits="pridaTia.ViewAreaTreeImage" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <title>Area Tree</title>
    <script type="text/javascript">
        // A checked box posts the page back, where the checked areas are kept in the session.
        function CheckboxClicked(e) { var t = e.target || e.srcElement; if (t.type == 'checkbox') t.form.submit(); }
        // Hands the kept areas to the window that opened this one (its area name and id fields), posts it back and closes.
        function toCheck() {
            if (!window.opener) return;
            var d = window.opener.document, n = d.getElementById('txtAreaName'), i = d.getElementById('txtAreaID');
            if (n) n.value = '<%= HttpUtility.JavaScriptStringEncode(Convert.ToString(Session["popareaname"])) %>';
            if (i) i.value = '<%= HttpUtility.JavaScriptStringEncode(Convert.ToString(Session["popareaid"])) %>';
            d.forms[0].submit();
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:Label ID="lblErrorMsg" runat="server" />
        <asp:TreeView ID="tvCategories" runat="server" ShowCheckBoxes="All" PopulateNodesFromClient="false"
            OnTreeNodePopulate="tvCategories_TreeNodePopulate" OnSelectedNodeChanged="tvCategories_SelectedNodeChanged" />
        <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
    </form>
</body>
</html>
