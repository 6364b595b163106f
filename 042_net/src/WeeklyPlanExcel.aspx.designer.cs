public partial class WeeklyPlanExcel
{
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlExecutive;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonthName;
    protected global::System.Web.UI.WebControls.DropDownList ddlFinacialYear;
    protected global::System.Web.UI.WebControls.Button btnCreateBrandExcel;
    protected global::System.Web.UI.WebControls.Button btnCreatePartyExcel;
    protected global::System.Web.UI.WebControls.Label lblCreateMessage;
    protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
    protected global::System.Web.UI.WebControls.Button btnImportExcel;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.ListBox lstImportMessage;
}
