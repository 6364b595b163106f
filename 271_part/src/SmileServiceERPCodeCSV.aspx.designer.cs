public partial class SmileServiceERPCodeCSV
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.Button btnImportExcel;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.Label errLbl;
    protected System.Web.UI.WebControls.GridView gvSmileServiceERPCodeCSV;
}
