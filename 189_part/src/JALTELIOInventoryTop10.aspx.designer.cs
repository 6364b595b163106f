public partial class JALTELIOInventoryTop10
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.Label lblPeriod;
    protected global::System.Web.UI.WebControls.DropDownList cmbOption;
    protected global::System.Web.UI.WebControls.Label lblFrom0;
    protected global::System.Web.UI.WebControls.TextBox lblFromDt;
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender3;
    protected global::System.Web.UI.WebControls.Label lblTo0;
    protected global::System.Web.UI.WebControls.TextBox lblToDt;
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender4;
    protected global::System.Web.UI.WebControls.Label lblDivision;
    protected global::System.Web.UI.WebControls.DropDownList ddlDivision;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnExportExcel;
    protected global::System.Web.UI.WebControls.Label Label1;
}
