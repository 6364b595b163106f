public partial class ProductLaunchingReport
{
    protected global::System.Web.UI.WebControls.Label lblBranch;
    protected global::System.Web.UI.WebControls.DropDownList ddlBranch;
    protected global::System.Web.UI.WebControls.Label lblBrand;
    protected global::System.Web.UI.WebControls.DropDownList ddlBrand;
    protected global::System.Web.UI.WebControls.Label lblSku;
    protected global::System.Web.UI.WebControls.DropDownList ddlSku;
    protected global::System.Web.UI.WebControls.Label lblYtdSku;
    protected global::System.Web.UI.WebControls.DropDownList ddlYtdSku;
    protected global::System.Web.UI.WebControls.TextBox txtFromDt;
    protected global::System.Web.UI.WebControls.TextBox txtToDt;
    protected global::System.Web.UI.WebControls.TextBox txtTargerFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtTargetToDate;
    protected global::System.Web.UI.WebControls.TextBox txtTargetPer;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExportToExcel;
    protected global::System.Web.UI.WebControls.Button btnAddFavourite;
    protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
    protected global::System.Web.UI.WebControls.Label lblDataGrid;
}
