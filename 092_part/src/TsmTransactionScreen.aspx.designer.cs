public partial class TsmTransactionScreen
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblExecutive;
    protected global::System.Web.UI.WebControls.DropDownList ddlExecutive;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.DataGrid dgOutletTransaction;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
}
