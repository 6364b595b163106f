public partial class ItemLinkCSV
{
    protected UserControl_RedirectToLogin ucId;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Button btnInsertDownload;
    protected global::System.Web.UI.WebControls.Label lblCreateInsertMessage;
    protected global::System.Web.UI.WebControls.Label errCreateInsertLbl;
    protected global::System.Web.UI.WebControls.FileUpload fuBrowseFile;
    protected global::System.Web.UI.WebControls.Button btnValidate;
    protected global::System.Web.UI.WebControls.Button btnImportCSV;
    protected global::System.Web.UI.WebControls.Label lblImportCSVMessage;
    protected global::System.Web.UI.WebControls.Label errImportCSV;
    protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
    protected global::System.Web.UI.WebControls.Button btnValidateExcel;
    protected global::System.Web.UI.WebControls.Button btnImportExcel;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.Label errLbl;
    protected global::System.Web.UI.WebControls.Button btnInvalidExport;
    protected global::System.Web.UI.WebControls.GridView grdIssueList;
}
