public partial class CustomerMasterCSV
{
    protected System.Web.UI.WebControls.FileUpload FileUpload;
    protected System.Web.UI.WebControls.Button btnReadExcel;
    protected System.Web.UI.WebControls.Button btnImportExcel;
    protected System.Web.UI.WebControls.Button btnExportToExcel;
    protected System.Web.UI.WebControls.Label successLabel;
}
