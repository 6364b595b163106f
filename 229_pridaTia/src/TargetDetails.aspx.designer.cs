namespace pridaTia
{
    public partial class TargetDetails
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblMode;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.WebControls.Label errLabel;
        protected global::System.Web.UI.WebControls.Label lblDateMessage1;
        protected global::System.Web.UI.WebControls.ListBox lbNodes;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.DropDownList ddlDistributionLevel;
        protected global::System.Web.UI.WebControls.DropDownList ddlTargetOf;
        protected global::System.Web.UI.WebControls.DropDownList ddlClassification;
        protected global::System.Web.UI.WebControls.DropDownList ddlUOM;
        protected global::System.Web.UI.WebControls.DropDownList ddlTargetType;
        protected global::System.Web.UI.WebControls.RadioButtonList rbtlPeriodType;
        protected global::System.Web.UI.WebControls.TextBox txtFromDt;
        protected global::System.Web.UI.WebControls.TextBox txtToDt;
        protected global::System.Web.UI.WebControls.RadioButtonList rbtlFilterApp;
        protected global::System.Web.UI.WebControls.Panel UplCriteria;
        protected global::System.Web.UI.WebControls.DropDownList ddlCriteria;
        protected global::System.Web.UI.WebControls.DropDownList ddlValue;
        protected global::System.Web.UI.WebControls.TextBox txtAreaName;
        protected global::System.Web.UI.WebControls.TextBox txtAreaID;
        protected global::System.Web.UI.WebControls.LinkButton MyLnkButton;
        protected global::System.Web.UI.WebControls.TextBox txt_customer;
        protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
        protected global::System.Web.UI.WebControls.ListBox lstIncludeCriteria;
        protected global::System.Web.UI.WebControls.ListBox lstExcludeCriteria;
        protected global::System.Web.UI.WebControls.DropDownList ddlOutputColumns;
        protected global::System.Web.UI.WebControls.TextBox txtOutputColumns;
        protected global::System.Web.UI.WebControls.TextBox txtOutputColumnsName;
        protected global::System.Web.UI.WebControls.Button btnFillTarget;
        protected global::System.Web.UI.WebControls.Button btnClearTarget;
        protected global::System.Web.UI.WebControls.Button btnRefreshTarget;
        protected global::Smile.net.DataGridNavigator DataGridNavigator1;
        protected global::Smile.net.DataGridNavigator DataGridNavigator2;
        protected global::Smile.net.DataGridNavigator DataGridNavigator3;
        protected global::System.Web.UI.WebControls.DataGrid dgTargetDetails;
        protected global::System.Web.UI.WebControls.Button btnUpdate;
        protected global::System.Web.UI.WebControls.Button btnDelete;
        protected global::System.Web.UI.WebControls.Button btnCancel;
    }
}
