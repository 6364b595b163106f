namespace prjESpirt
{
    public partial class SelsalixDepletionReport
    {
        protected UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
        protected global::System.Web.UI.WebControls.TextBox txtFromDate;
        protected global::System.Web.UI.WebControls.TextBox txtToDate;
        protected global::System.Web.UI.WebControls.TextBox txtAreaID;
        protected global::System.Web.UI.WebControls.DropDownList ddlSalesfor;
        protected global::System.Web.UI.WebControls.CheckBox chkIncludePromotion;
        protected global::System.Web.UI.WebControls.Button btnGo;
        protected global::System.Web.UI.WebControls.Button btnCSV;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::Smile.net.DataGridNavigator dgLeftNav;
        protected global::Smile.net.DataGridNavigator dgCenterNav;
        protected global::Smile.net.DataGridNavigator dgRightNav;
        protected global::System.Web.UI.WebControls.DataGrid dgReportGrid;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
