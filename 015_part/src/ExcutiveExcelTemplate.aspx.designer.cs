public partial class ExecutiveExcelTemplate
{
    protected System.Web.UI.WebControls.Label lblExecutive;
    protected System.Web.UI.WebControls.DropDownList ddlExecutive;
}
