public partial class UnBilledOutletReport
{
    protected System.Web.UI.WebControls.Label lblRecentCriteria;
    protected System.Web.UI.WebControls.DropDownList ddlYear;
    protected System.Web.UI.WebControls.DropDownList ddlMonth;
    protected System.Web.UI.WebControls.DropDownList ddlGranularity;
    protected System.Web.UI.WebControls.CheckBoxList chkSelection;
    protected System.Web.UI.WebControls.GridView dgReportGrid;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.Button btnExportExcel;
    protected System.Web.UI.WebControls.Button btnAddToFavt;
}
