public partial class SampleDataDepletion
{
    protected System.Web.UI.WebControls.Label Label6;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label lblDateDisp;
    protected System.Web.UI.WebControls.DropDownList ddlBrand;
    protected System.Web.UI.WebControls.DropDownList ddlbToDateMonth;
    protected System.Web.UI.WebControls.DropDownList ddlbToDateYear;
    protected System.Web.UI.WebControls.Button btnDisplay;
    protected System.Web.UI.WebControls.Button Button2;
    protected System.Web.UI.WebControls.Button btnExportText;
    protected System.Web.UI.WebControls.DataGrid dgAttendance;
}
