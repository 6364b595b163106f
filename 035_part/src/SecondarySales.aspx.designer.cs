public partial class SecondarySales
{
    protected System.Web.UI.WebControls.TextBox txtDt;
    protected System.Web.UI.WebControls.Button btnGenerate;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Label lblRecentCriteria;
    protected System.Web.UI.WebControls.Label lblSecSalesReport;
}
