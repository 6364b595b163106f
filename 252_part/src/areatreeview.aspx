<%@ Page Language="C#" AutoEventWireup="true" Inherits="areatreeview" %>
<%@ Register TagPrefix="uc" TagName="RedirectToLogin" Src="SkeletonDynamicsSolution-HCMS-UseCaseTYu.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Area Tree View</title>
    <script type="text/javascript">
        // A checked box posts the page back, where the checked area is kept for the window that opened this one.
        function CheckboxClicked(e) { var t = e.target || e.srcElement; if (t.type == 'checkbox') t.form.submit(); }
        function toCheck() { if (window.opener) window.close(); }
    </script>
</head>
<body>
    <form id="Form1" runat="server">
        <uc:RedirectToLogin ID="ucId" runat="server" OnInit="ucId_Init" />
        <asp:TreeView ID="tvCategories" runat="server" ShowCheckBoxes="All" PopulateNodesFromClient="false"
            OnTreeNodePopulate="tvCategories_TreeNodePopulate" OnTreeNodeCheckChanged="tvCategories_CheckChanged"
            OnSelectedNodeChanged="tvCategories_SelectedNodeChanged" />
    </form>
</body>
</html>
