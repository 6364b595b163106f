public partial class ImportItemMasterCSV
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager Scriptmanager1;
    protected System.Web.UI.WebControls.Label lblHeading;
    protected System.Web.UI.WebControls.Label lblInsert;
    protected System.Web.UI.WebControls.Button btnInsertDownload;
    protected System.Web.UI.WebControls.Label lblUpdate;
    protected System.Web.UI.WebControls.Button btnUpdateTemplate;
    protected System.Web.UI.WebControls.Label Label3;
    protected System.Web.UI.WebControls.Button btnUpdateSeqTemplate;
    protected System.Web.UI.WebControls.Label errCreateInsertLbl;
    protected System.Web.UI.WebControls.Label lblCreateInsertMessage;
    protected System.Web.UI.WebControls.Panel Panel1;
    protected AjaxControlToolkit.AccordionPane AccordionPane3;
    protected System.Web.UI.WebControls.FileUpload fupImportCSV;
    protected System.Web.UI.WebControls.Button btnValidate;
    protected System.Web.UI.WebControls.Button btnImportInsertCSV;
    protected System.Web.UI.WebControls.Label errInsertLbl;
    protected System.Web.UI.WebControls.Label lblInsertMessage;
    protected System.Web.UI.WebControls.Panel InsertCSV;
    protected AjaxControlToolkit.AccordionPane AccordionPane1;
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.Button btnImportUpdateCSV;
    protected System.Web.UI.WebControls.Label errUpdateLbl;
    protected System.Web.UI.WebControls.Label lblUpdateMessage;
    protected System.Web.UI.WebControls.Panel UpdateCSV;
    protected AjaxControlToolkit.AccordionPane AccordionPane2;
    protected System.Web.UI.WebControls.FileUpload FileUpload2;
    protected System.Web.UI.WebControls.Button btnUpdateItemSequence;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.Panel Panel2;
    protected AjaxControlToolkit.AccordionPane AccordionPane4;
    protected AjaxControlToolkit.Accordion MyAccordion;
    protected System.Web.UI.WebControls.DataGrid dgIssueGrid;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
}
