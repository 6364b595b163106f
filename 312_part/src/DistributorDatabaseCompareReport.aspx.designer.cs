public partial class DistributorDatabaseCompareReport
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::UserControl_RedirectToLogin ucId;

    protected global::System.Web.UI.WebControls.DropDownList ddlBranch;

    protected global::System.Web.UI.WebControls.DropDownList ddlIsActive;

    protected global::System.Web.UI.WebControls.ListBox lstDistributor;

    protected global::System.Web.UI.WebControls.DropDownList ddlType;

    protected global::System.Web.UI.WebControls.CheckBox ChkException;

    protected global::System.Web.UI.WebControls.Button btnGenerate;

    protected global::System.Web.UI.WebControls.Button btReset;

    protected global::System.Web.UI.WebControls.HiddenField differenceDataId;

    protected global::System.Web.UI.WebControls.Button downloadExcel;

    protected global::System.Web.UI.WebControls.DropDownList cmbFormat;

    protected global::System.Web.UI.WebControls.Button btnExcel;

    protected global::System.Web.UI.WebControls.Label lblErrorMsg;

    protected global::System.Web.UI.WebControls.DataGrid dgReport;

    protected global::System.Web.UI.WebControls.DataGrid dgError;
}
