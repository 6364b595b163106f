namespace pridaTia
{
    public partial class AssetVendorMaster
    {
        protected UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblVendorName;
        protected global::System.Web.UI.WebControls.TextBox txtVendorName;
        protected global::System.Web.UI.WebControls.Label lblVendorAlias;
        protected global::System.Web.UI.WebControls.TextBox txtVendorAlias;
        protected global::System.Web.UI.WebControls.Button btSearch;
        protected global::System.Web.UI.WebControls.Button btReset;
        protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
        protected global::System.Web.UI.WebControls.DataGrid dgVendor;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
        protected global::Smile.net.DataGridNavigator DataGridNavigator2;
        protected global::Smile.net.DataGridNavigator DataGridNavigator1;
        protected global::Smile.net.DataGridNavigator DataGridNavigator3;
        protected global::System.Web.UI.WebControls.ListBox lbNodes;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
