public partial class DistributorDivisionSalesmanCSV
{
    protected System.Web.UI.WebControls.HiddenField hdnTemplateId;
    protected System.Web.UI.WebControls.Button btnDownloadTemplate;
    protected System.Web.UI.WebControls.Button btnInsertTemplate;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divControlFilter;
    protected System.Web.UI.WebControls.RadioButton rbDisDivVerification;
    protected System.Web.UI.WebControls.RadioButton rbDisDivSalesman;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divDownloadTemplate;
    protected System.Web.UI.WebControls.Button btnDownloadCSV;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInsertTemplate;
    protected System.Web.UI.WebControls.Label lblInsert;
    protected System.Web.UI.WebControls.FileUpload fupImportCSV;
    protected System.Web.UI.WebControls.Button btnValidateCSV;
    protected System.Web.UI.WebControls.Button btnInsertCSV;
    protected System.Web.UI.WebControls.Label successMsg;
    protected System.Web.UI.WebControls.Label errorMsg;
    protected System.Web.UI.WebControls.DataGrid dgInvalid;
}
