namespace pridaTia
{
    public partial class UOMKeyMaster
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.HtmlControls.HtmlTable tblUomKey;
        protected global::System.Web.UI.WebControls.TextBox txtUOMName;
        protected global::System.Web.UI.WebControls.Button btSearch;
        protected global::System.Web.UI.WebControls.Button btReset;
        protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
        protected global::System.Web.UI.WebControls.Button Export;
        protected global::System.Web.UI.WebControls.Button Text;
        protected global::Smile.net.DataGridNavigator DataGridNavigator1;
        protected global::Smile.net.DataGridNavigator DataGridNavigator2;
        protected global::Smile.net.DataGridNavigator DataGridNavigator3;
        protected global::System.Web.UI.WebControls.DataGrid dgUOM;
        protected global::System.Web.UI.WebControls.ListBox lbNodes;
    }
}
