#pragma warning disable 1591

public partial class DashboardStockAndSales {
    
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    
    protected global::System.Web.UI.WebControls.HiddenField dashboardStockAndSalesId;
    
    protected global::System.Web.UI.WebControls.Label lblT_OutletSeg;
    
    protected global::System.Web.UI.WebControls.Label lblOutletSeg;
    
    protected global::System.Web.UI.WebControls.Label lblT_Outlet;
    
    protected global::System.Web.UI.WebControls.Label lblOutlet;
    
    protected global::System.Web.UI.WebControls.Label lblT_Uom;
    
    protected global::System.Web.UI.WebControls.Label lblUom;
    
    protected global::System.Web.UI.WebControls.Label lblT_Year;
    
    protected global::System.Web.UI.WebControls.Label lblYear;
    
    protected global::System.Web.UI.WebControls.Label lblT_ProductLine;
    
    protected global::System.Web.UI.WebControls.Label lblProductLine;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblShowSelectedItem;
    
    protected global::System.Web.UI.WebControls.Label lblMessage;
    
    protected global::System.Web.UI.WebControls.Label lblDistCount;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDisCount;
    
    protected global::System.Web.UI.WebControls.ImageButton btExcel;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DivExcel;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributorType;
    
    protected global::System.Web.UI.WebControls.ListBox lstDistributor;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlUnit;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    
    protected global::System.Web.UI.WebControls.ListBox LisItemGroup;
    
    protected global::System.Web.UI.WebControls.Button btnGo;
    
    protected global::System.Web.UI.WebControls.Button btnClear;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl panel_default;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDashboardStockAndSales;
    
    protected global::System.Web.UI.WebControls.Button btnOutletWiseSNS;
    
    protected global::System.Web.UI.WebControls.Button btnPlatformWiseAnalysis;
    
    protected global::System.Web.UI.WebControls.Button btnProductLineAnalysis;
    
    protected global::System.Web.UI.WebControls.Button btnEndCustomerSegmentWiseAnalysis;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lstDisplay;
    
    protected global::System.Web.UI.WebControls.GridView gvOutletwise;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divOutletWise;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divGraphForBrand;
    
    protected global::System.Web.UI.WebControls.GridView dgDashboardSnSDistributor;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divOther;
    
    protected global::System.Web.UI.HtmlControls.HtmlForm frmDashboardStockAndSales;
}
