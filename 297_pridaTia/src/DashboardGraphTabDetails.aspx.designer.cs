namespace pridaTia
{
    public partial class DashboardGraphTabDetails
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblMode;
        protected global::System.Web.UI.WebControls.TextBox txttabName;
        protected global::System.Web.UI.WebControls.CheckBox chkIsPage;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl IsPageDiv;
        protected global::System.Web.UI.WebControls.Label lblURL;
        protected global::System.Web.UI.WebControls.TextBox txtURL;
        protected global::System.Web.UI.WebControls.CheckBox chkIsUOMApplicable;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.WebControls.Button btnDelete;
        protected global::System.Web.UI.WebControls.Label lblMessage;
    }
}
