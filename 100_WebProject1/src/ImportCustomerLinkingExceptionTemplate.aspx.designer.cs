public partial class ImportCustomerLinkingExceptionTemplate
{
    protected global::System.Web.UI.ScriptManager Scriptmanager1;
    protected global::System.Web.UI.WebControls.HiddenField hdnTemplateId;
    protected global::System.Web.UI.WebControls.Button btnDownloadTemplate;
    protected global::System.Web.UI.WebControls.Button btnInsertTemplate;
    protected global::System.Web.UI.WebControls.Label lblCustomer;
    protected global::System.Web.UI.WebControls.RadioButtonList rbnType;
    protected global::System.Web.UI.WebControls.Label lblState;
    protected global::System.Web.UI.WebControls.DropDownList ddlState;
    protected global::System.Web.UI.WebControls.ListBox lstUser;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.ListBox lstDistributor;
    protected global::System.Web.UI.WebControls.CheckBox chkDistributor;
    protected global::System.Web.UI.WebControls.Button btnInsertDownload;
    protected global::System.Web.UI.WebControls.ImageButton btnExport;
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
    protected global::System.Web.UI.WebControls.DataGrid dgIssueGrid;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
