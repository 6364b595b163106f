public partial class TsmRouteLink
{
    protected global::System.Web.UI.WebControls.DropDownList ddlTsm;
    protected global::System.Web.UI.WebControls.Label lblMonthYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonthYear;
    protected global::System.Web.UI.WebControls.RadioButtonList rblFormat;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Panel pnlDateWise;
    protected global::System.Web.UI.WebControls.GridView grdDateWise;
    protected global::System.Web.UI.WebControls.Panel pnlDayofWeek;
    protected global::System.Web.UI.WebControls.GridView grdDayOfWeek;
    protected global::System.Web.UI.WebControls.Label errLabel;
    protected global::System.Web.UI.WebControls.Label confirmLabel;
}
