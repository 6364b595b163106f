namespace pridaTia
{
    public partial class NOCDetailsReport
    {
        protected UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.ListBox lstRegion;
        protected global::System.Web.UI.WebControls.ListBox lstBusiness;
        protected global::System.Web.UI.WebControls.ListBox lstRCM;
        protected global::System.Web.UI.WebControls.ListBox lstDistributor;
        protected global::System.Web.UI.WebControls.DropDownList ddlFyear;
        protected global::System.Web.UI.WebControls.DropDownList ddlPeriod;
        protected global::System.Web.UI.WebControls.DropDownList ddlClaimAgeing;
        protected global::System.Web.UI.WebControls.DropDownList ddlClaimStatus;
        protected global::System.Web.UI.WebControls.Button btnGo;
        protected global::System.Web.UI.WebControls.Button btnClear;
        protected global::System.Web.UI.WebControls.Button btnExport;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.WebControls.Label lblReport;
        protected global::System.Web.UI.HtmlControls.HtmlForm frmNOCDetailsReport;
    }
}
