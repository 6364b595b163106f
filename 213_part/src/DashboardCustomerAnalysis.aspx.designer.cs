public partial class DashboardCustomerAnalysis
{
    protected global::System.Web.UI.WebControls.HiddenField dashboardCustomerAnalysisId;
    protected global::System.Web.UI.WebControls.Button btnEndCustomerAnalysis;
    protected global::System.Web.UI.WebControls.Button btnYTD;
    protected global::System.Web.UI.WebControls.Button btnCurrentvsLastYearAnalysis;
    protected global::System.Web.UI.WebControls.Button btnProductLineAnalysis;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCustomerAnalysis;
    protected global::System.Web.UI.WebControls.ListBox lstDistributor;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl idBrand;
    protected global::System.Web.UI.WebControls.ListBox lstBrand;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl idTopCount;
    protected global::System.Web.UI.WebControls.TextBox txtTopCount;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl idYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlUnit;
    protected global::System.Web.UI.WebControls.ListBox LisItemGroup;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.Label lblShowSelectedItem;
    protected global::System.Web.UI.WebControls.Label lblT_Outlet;
    protected global::System.Web.UI.WebControls.Label lblOutlet;
    protected global::System.Web.UI.WebControls.Label lblT_Platform;
    protected global::System.Web.UI.WebControls.Label lblPlatform;
    protected global::System.Web.UI.WebControls.Label lblT_ProductLine;
    protected global::System.Web.UI.WebControls.Label lblProductLine;
    protected global::System.Web.UI.WebControls.Label lblT_Year;
    protected global::System.Web.UI.WebControls.Label lblYear;
    protected global::System.Web.UI.WebControls.Label lblUom;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divExcel;
    protected global::System.Web.UI.WebControls.Button btExcel;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDisCount;
    protected global::System.Web.UI.WebControls.Label lblDistCount;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divGraph;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTable;
    protected global::System.Web.UI.WebControls.GridView dgDashboardCustomerAnalysis;
}
