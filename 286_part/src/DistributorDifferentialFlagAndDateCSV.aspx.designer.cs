public partial class DistributorDifferentialFlagAndDateCSV
{
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.Button btnImportExcel;
    protected System.Web.UI.WebControls.Label errLbl;
    protected System.Web.UI.WebControls.DataGrid gvDiffCutOffCSV;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.WebControls.Button btnPostData;
    protected System.Web.UI.WebControls.Label lblMessasge;
}
