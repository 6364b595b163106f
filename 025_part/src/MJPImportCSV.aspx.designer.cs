public partial class MJPImportCSV
{
    protected System.Web.UI.WebControls.DropDownList ddlMonth;
    protected System.Web.UI.WebControls.DropDownList ddlYear;
    protected System.Web.UI.WebControls.RadioButton radioButtonWeekDayWise;
    protected System.Web.UI.WebControls.RadioButton radioButtonDateWise;
    protected System.Web.UI.WebControls.Button btnDownload;
    protected System.Web.UI.WebControls.PlaceHolder downloadLinksPlaceholder;
    protected System.Web.UI.WebControls.FileUpload fupImportCSV;
    protected System.Web.UI.WebControls.Button btnValidateImport;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.HtmlControls.HtmlGenericControl listContainer;
}
