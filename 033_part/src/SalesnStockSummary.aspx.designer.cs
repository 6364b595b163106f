public partial class SalesnStockSummary
{
    protected System.Web.UI.WebControls.Label lblDateDisp;
    protected System.Web.UI.WebControls.DropDownList ddlbToDateYear;
    protected System.Web.UI.WebControls.DropDownList ddlbToDateMonth;
    protected System.Web.UI.WebControls.Button btnDisplay;
    protected System.Web.UI.WebControls.Button btnExportToExcel;
    protected System.Web.UI.WebControls.DataGrid dgAttendance;
}
