namespace pridaTia
{
    public partial class DistributorDivisionVerification
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblDistributor;
        protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
        protected global::System.Web.UI.WebControls.Label lblDivision;
        protected global::System.Web.UI.WebControls.DropDownList ddlDivision;
        protected global::System.Web.UI.WebControls.Button btnGo;
        protected global::System.Web.UI.WebControls.Button btnReset;
        protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
        protected global::System.Web.UI.WebControls.DropDownList ddlArea;
        protected global::System.Web.UI.WebControls.Button Export;
        protected global::System.Web.UI.WebControls.Button Text;
        protected global::System.Web.UI.WebControls.DataGrid dgDistributors;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
        protected global::Smile.net.DataGridNavigator dgLeftNav;
        protected global::Smile.net.DataGridNavigator dgCenterNav;
        protected global::Smile.net.DataGridNavigator dgRightNav;
        protected global::System.Web.UI.WebControls.ListBox lbNodes;
        protected global::System.Web.UI.WebControls.TextBox txtAreaID;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    }
}
