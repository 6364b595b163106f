namespace pridaTia
{
    public partial class TargetMaster
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblMsg;
        protected global::System.Web.UI.WebControls.ListBox lbNodes;
        protected global::System.Web.UI.WebControls.TextBox txtTargetName;
        protected global::System.Web.UI.WebControls.TextBox txtAreaID;
        protected global::System.Web.UI.WebControls.TextBox txtFromDt;
        protected global::System.Web.UI.WebControls.TextBox txtToDt;
        protected global::System.Web.UI.WebControls.DropDownList ddlDistributionLevel;
        protected global::System.Web.UI.WebControls.DropDownList ddlTargetOf;
        protected global::System.Web.UI.WebControls.DropDownList ddlClassification;
        protected global::System.Web.UI.WebControls.DropDownList ddlUOM;
        protected global::System.Web.UI.WebControls.DropDownList ddlTargetType;
        protected global::System.Web.UI.WebControls.Button btnGo;
        protected global::System.Web.UI.WebControls.Button btnReset;
        protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
        protected global::System.Web.UI.WebControls.Button Export;
        protected global::System.Web.UI.WebControls.Button Text;
        protected global::System.Web.UI.WebControls.DataGrid dgTarget;
        protected global::Smile.net.DataGridNavigator dgLeftNav;
        protected global::Smile.net.DataGridNavigator dgCenterNav;
        protected global::Smile.net.DataGridNavigator dgRightNav;
    }
}
