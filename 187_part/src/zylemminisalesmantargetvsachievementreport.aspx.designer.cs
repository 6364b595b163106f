public partial class SelsalixMiniSalesmanTargetVsAchievementReport
{
    protected global::System.Web.UI.WebControls.DropDownList ddlState;
    protected global::System.Web.UI.WebControls.DropDownList ddlCity;
    protected global::System.Web.UI.WebControls.DropDownList ddlSalesman;
    protected global::System.Web.UI.WebControls.DropDownList ddlCustomerClass;
    protected global::System.Web.UI.WebControls.DropDownList ddlFyear;
    protected global::System.Web.UI.WebControls.DropDownList ddlPeriod;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.Button btnExport;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label lblItemCategoryReport;
    protected global::System.Web.UI.WebControls.Label lblReport;
}
