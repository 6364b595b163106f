namespace pridaTia
{
    public partial class PotentialClaimReport
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblState;
        protected global::System.Web.UI.WebControls.DropDownList ddlState;
        protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
        protected global::System.Web.UI.WebControls.DropDownList ddlYear;
        protected global::System.Web.UI.WebControls.Button btnGetSPR;
        protected global::System.Web.UI.WebControls.DropDownList ddlSPR;
        protected global::System.Web.UI.WebControls.CheckBox chkAllScheme;
        protected global::System.Web.UI.WebControls.CheckBoxList chkScheme;
        protected global::System.Web.UI.WebControls.CheckBox chkSummary;
        protected global::System.Web.UI.WebControls.Button btnPotential;
        protected global::System.Web.UI.WebControls.Button btnCSV;
        protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.WebControls.DataGrid dgReportGrid;
        protected global::Smile.net.DataGridNavigator dgLeftNav;
        protected global::Smile.net.DataGridNavigator dgCenterNav;
        protected global::Smile.net.DataGridNavigator dgRightNav;
    }
}
