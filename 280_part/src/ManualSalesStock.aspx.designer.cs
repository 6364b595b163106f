public partial class ManualSalesStock
{
    protected global::System.Web.UI.WebControls.DropDownList ddlSalesStock;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.GridView gridSalesStock;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.Button btnSave;
}
