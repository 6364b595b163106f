public partial class FileImportApproval
{
    protected global::System.Web.UI.WebControls.DataGrid dgFileImport;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Label Label1;
}
