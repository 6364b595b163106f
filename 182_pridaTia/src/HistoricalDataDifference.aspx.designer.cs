namespace pridaTia
{
    public partial class HistoricalDataDifference
    {
        protected UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
        protected global::System.Web.UI.WebControls.DropDownList ddlBranch;
        protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
        protected global::System.Web.UI.WebControls.Button btnGenerate;
        protected global::System.Web.UI.WebControls.Button btnExcel;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.GridView gvDistFileStatus;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
