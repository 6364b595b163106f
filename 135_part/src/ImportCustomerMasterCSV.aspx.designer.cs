public partial class ImportCustomerMasterCSV
{
    protected System.Web.UI.WebControls.Button btnInsertDownload;
    protected System.Web.UI.WebControls.FileUpload fupImportCSV;
    protected System.Web.UI.WebControls.Button btnValidateInsertCSV;
    protected System.Web.UI.WebControls.Button btnImportInsertCSV;
    protected System.Web.UI.WebControls.Label lblCreateInsertMessage;
    protected System.Web.UI.WebControls.Label errCreateInsertLbl;
    protected System.Web.UI.WebControls.Label lblInsertMessage;
    protected System.Web.UI.WebControls.Label errInsertLbl;
    protected System.Web.UI.WebControls.Button btnUpdateTemplate;
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.Button btnImportUpdateCSV;
    protected System.Web.UI.WebControls.Label lblUpdateMessage;
    protected System.Web.UI.WebControls.Label errUpdateLbl;
    protected System.Web.UI.WebControls.DataGrid dgIssueGrid;
}
