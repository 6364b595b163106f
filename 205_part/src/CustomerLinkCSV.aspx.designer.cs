public partial class CustomerLinkCSV
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::UserControl_RedirectToLogin ucId;
    protected global::System.Web.UI.WebControls.Button btnInsertDownload;
    protected global::System.Web.UI.WebControls.Label errCreateInsertLbl;
    protected global::System.Web.UI.WebControls.Label lblCreateInsertMessage;
    protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
    protected global::System.Web.UI.WebControls.Button btnValidateCSV;
    protected global::System.Web.UI.WebControls.Button btnImportExcel;
    protected global::System.Web.UI.WebControls.Button btnExportExcel;
    protected global::System.Web.UI.WebControls.Label errLbl;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.GridView grdIssueList;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
