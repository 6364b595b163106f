public partial class DistributorwiseQualityCheckReport
{
    protected System.Web.UI.WebControls.Label lblReportName;
    protected System.Web.UI.WebControls.Button btnPurchaseAvg;
    protected System.Web.UI.WebControls.Button btnPurchaseSKU;
    protected System.Web.UI.WebControls.Button btnPriVsSecSKU;
    protected System.Web.UI.WebControls.Button btnClsoingSKU;
    protected System.Web.UI.WebControls.Button btnSaleAVG;
    protected System.Web.UI.WebControls.Button btnSaleSKU;
    protected System.Web.UI.WebControls.Button btnSaleCustmer;
    protected System.Web.UI.WebControls.HiddenField DistriwiseQualityCheckReportId;
    protected System.Web.UI.HtmlControls.HtmlGenericControl idDistriwiseQualityCheckReports;
    protected System.Web.UI.WebControls.ListBox lstDistributor;
    protected System.Web.UI.WebControls.ListBox lstBranch;
    protected System.Web.UI.WebControls.ListBox lstExecutive;
    protected System.Web.UI.WebControls.ListBox lstDivison;
    protected System.Web.UI.WebControls.ListBox lstBrand;
    protected System.Web.UI.WebControls.DropDownList ddlUOM;
    protected System.Web.UI.WebControls.DropDownList ddlCompare;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected System.Web.UI.WebControls.TextBox txtThreshold;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnClear;
    protected System.Web.UI.WebControls.ImageButton btnExport;
    protected System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.Label lblReport;
    protected System.Web.UI.WebControls.Label lblCriteria;
    protected System.Web.UI.WebControls.Label lblCount;
    protected System.Web.UI.WebControls.GridView dgDistQualityCheckReport;
}
