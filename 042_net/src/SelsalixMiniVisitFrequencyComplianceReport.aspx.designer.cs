public partial class SelsalixMiniVisitFrequencyComplianceReport
{
    protected global::System.Web.UI.WebControls.HiddenField VisitFrequencyReportId;
    protected global::System.Web.UI.WebControls.ListBox lstCustomerSegment;
    protected global::System.Web.UI.WebControls.ListBox lstUser;
    protected global::System.Web.UI.WebControls.CheckBox chkIncludeAll;
    protected global::System.Web.UI.WebControls.TextBox txtAreaName;
    protected global::System.Web.UI.WebControls.TextBox txtAreaID;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label lblReport;
}
