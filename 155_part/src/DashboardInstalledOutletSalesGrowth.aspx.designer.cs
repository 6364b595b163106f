public partial class DashboardInstalledOutletSalesGrowth
{
    protected global::System.Web.UI.WebControls.HiddenField hidtab;
    protected global::System.Web.UI.WebControls.HiddenField hdnRegionId;
    protected global::System.Web.UI.WebControls.Button btnEffectiveCoverage;
    protected global::System.Web.UI.WebControls.Button btnPremiumContribution;
    protected global::System.Web.UI.WebControls.Button btnVolumeGrowth;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divControlFilter;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlWallbayDesc;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMonthOrder;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonthOrder;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblMessage;
    protected global::System.Web.UI.WebControls.GridView dgDashboardReport;
    protected global::System.Web.UI.WebControls.Button btnExport;
}
