public partial class DistributorsPerformanceYTD
{
    protected System.Web.UI.WebControls.Label lblHeading;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList cmbDistributor;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected System.Web.UI.WebControls.Button btnGenerate;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Label Label1;
}
