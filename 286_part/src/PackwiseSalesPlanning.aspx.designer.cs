public partial class PackwiseSalesPlanning
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.TextBox lblToDt;
    protected System.Web.UI.WebControls.TextBox txtNoOfDays;
    protected System.Web.UI.WebControls.TextBox txtStockNorms;
    protected System.Web.UI.WebControls.TextBox txtAreaName;
    protected System.Web.UI.WebControls.TextBox txtAreaID;
    protected System.Web.UI.WebControls.Label lblDist;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Label lblBrand;
    protected System.Web.UI.WebControls.DropDownList ddlBrand;
    protected System.Web.UI.WebControls.Button btnGenerate;
    protected System.Web.UI.WebControls.Button btnExportExcel;
    protected System.Web.UI.WebControls.Label lblErrorMessage;
    protected System.Web.UI.WebControls.Label lblRecentCriteria;
    protected System.Web.UI.WebControls.GridView gvReportGrid;
}
