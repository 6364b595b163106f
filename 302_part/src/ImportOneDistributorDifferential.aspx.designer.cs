public partial class ImportOneDistributorDifferential
{
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.Button btnImport;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.DataGrid dgIssueGrid;
    protected global::System.Web.UI.WebControls.DataGrid dgIssueGridOld;
}
