public partial class DelhiShelfAllocation
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.HiddenField hdnDelhiShelfId;
    protected global::System.Web.UI.WebControls.Button btnDownloadTemplate;
    protected global::System.Web.UI.WebControls.Button btnInsertTemplate;
    protected global::System.Web.UI.WebControls.Button btnShelfDetails;
    protected global::System.Web.UI.WebControls.Button btnInsertDownload;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDownloadTemplate;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.FileUpload fupImportCSV;
    protected global::System.Web.UI.WebControls.Button btnValidate;
    protected global::System.Web.UI.WebControls.Button btnImportInsertCSV;
    protected global::System.Web.UI.WebControls.Button btnDownloadIncorrectData;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divInsertTemplate;
    protected global::System.Web.UI.WebControls.Label errCreateInsertLbl;
    protected global::System.Web.UI.WebControls.Label lblCreateInsertMessage;
    protected global::System.Web.UI.WebControls.Label errInsertLbl;
    protected global::System.Web.UI.WebControls.Label lblInsertMessage;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divControlFilter;
    protected global::System.Web.UI.WebControls.DataGrid dgDelhiShelfGrid;
    protected global::System.Web.UI.HtmlControls.HtmlForm frmDelhiShelf;
}
