public partial class WeeklyPlanCSV
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlExecutive;
    protected System.Web.UI.WebControls.DropDownList ddlFinacialYear;
    protected System.Web.UI.WebControls.DropDownList ddlMonthName;
    protected System.Web.UI.WebControls.Label lblCreateMessage;
    protected System.Web.UI.WebControls.Button btnCreateBrandExcel;
    protected System.Web.UI.WebControls.Button btnCreatePartyExcel;
    protected System.Web.UI.WebControls.Panel CreateExcel;
    protected AjaxControlToolkit.AccordionPane AccordionPane1;
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.Button btnImportExcel;
    protected System.Web.UI.WebControls.ListBox lstImportMessage;
    protected System.Web.UI.WebControls.Panel Panel1;
    protected AjaxControlToolkit.AccordionPane AccordionPane2;
    protected AjaxControlToolkit.Accordion UserAccordion;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
}
