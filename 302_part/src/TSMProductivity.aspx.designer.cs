public partial class TSMProductivity
{
    protected global::System.Web.UI.WebControls.DropDownList ddlTSMName;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.TextBox txtMiscUnavail;
    protected global::System.Web.UI.WebControls.TextBox txtPlanAdmin;
    protected global::System.Web.UI.WebControls.TextBox txtGovtAdmin;
    protected global::System.Web.UI.WebControls.TextBox txtProject;
    protected global::System.Web.UI.WebControls.TextBox txtDaysSick;
    protected global::System.Web.UI.WebControls.TextBox txtDaysTrainingDev;
    protected global::System.Web.UI.WebControls.Button btnAdd;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Label lblCount;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
}
