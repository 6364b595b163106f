namespace pridaTia
{
    public partial class DashboardGraphTabs
    {
        protected global::UserControl_RedirectToLogin ucId;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trAddNew;

        protected global::System.Web.UI.WebControls.LinkButton btnNewLink;

        protected global::System.Web.UI.WebControls.LinkButton btnChangeSequence;

        protected global::System.Web.UI.WebControls.Button btnGo;

        protected global::System.Web.UI.HtmlControls.HtmlTableCell tdTreeView;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl treeboxbox_tree;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.WebControls.TreeView TabTree;

        protected global::System.Web.UI.HtmlControls.HtmlTableCell tdList;

        protected global::System.Web.UI.WebControls.ListBox lstTabSequence;

        protected global::System.Web.UI.WebControls.Button btnUp;

        protected global::System.Web.UI.WebControls.Button btnDown;

        protected global::System.Web.UI.WebControls.Button btnSaveSeq;
    }
}
