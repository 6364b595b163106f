public partial class ImportTargetMasterCSV
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager Scriptmanager1;
    protected System.Web.UI.WebControls.Label lblHeading;
    protected System.Web.UI.WebControls.Label lblInsert;
    protected System.Web.UI.WebControls.Button btnInsertDownload;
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
    protected AjaxControlToolkit.Accordion MyAccordion;
    protected System.Web.UI.WebControls.DataGrid dgIssueGrid;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
}
