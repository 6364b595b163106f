namespace pridaTia
{
    public partial class SupplierLinkCSV
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.ScriptManager Scriptmanager1;
        protected global::System.Web.UI.WebControls.Label lblInsert;
        protected global::System.Web.UI.WebControls.Button btnInsertDownload;
        protected global::System.Web.UI.WebControls.Label errCreateInsertLbl;
        protected global::System.Web.UI.WebControls.Label lblCreateInsertMessage;
        protected global::System.Web.UI.WebControls.Panel Panel2;
        protected global::AjaxControlToolkit.AccordionPane AccordionPane3;
        protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
        protected global::System.Web.UI.WebControls.Button btnImportExcel;
        protected global::System.Web.UI.WebControls.Button btnExportExcel;
        protected global::System.Web.UI.WebControls.Label errLbl;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.GridView grdIssueList;
        protected global::System.Web.UI.WebControls.Panel Panel1;
        protected global::AjaxControlToolkit.AccordionPane AccordionPane2;
        protected global::AjaxControlToolkit.Accordion MyAccordion;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl dvGrid;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    }
}
