public partial class DepletionImport
{
    protected global::System.Web.UI.WebControls.FileUpload fupImportExcel;
    protected global::System.Web.UI.WebControls.Button btnImportExcel;
    protected global::System.Web.UI.WebControls.Label errLbl;
    protected global::System.Web.UI.WebControls.Label lblMessage;
}
