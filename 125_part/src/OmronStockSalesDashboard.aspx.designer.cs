public partial class OmronStockSalesDashboard
{
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    protected global::System.Web.UI.WebControls.Label lblregion;
    protected global::System.Web.UI.WebControls.DropDownList ddlregion;
    protected global::System.Web.UI.WebControls.Label lblstate;
    protected global::System.Web.UI.WebControls.DropDownList ddlstate;
    protected global::System.Web.UI.WebControls.Label lblcity;
    protected global::System.Web.UI.WebControls.DropDownList ddlcity;
    protected global::System.Web.UI.WebControls.DropDownList ddldistributor;
    protected global::System.Web.UI.WebControls.TextBox txtperiod;
    protected global::System.Web.UI.WebControls.Button btnOk;
    protected global::System.Web.UI.WebControls.Label errmsg;
    protected global::System.Web.UI.WebControls.Button btnExcelValue;
    protected global::System.Web.UI.WebControls.GridView dgDistItemOpeningStock;
    protected global::System.Web.UI.WebControls.Button btnExcelQty;
    protected global::System.Web.UI.WebControls.GridView GridView1;
}
