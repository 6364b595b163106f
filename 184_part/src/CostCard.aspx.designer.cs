public partial class CostCard
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.TextBox txtAreaName;
    protected global::System.Web.UI.WebControls.TextBox txtAreaID;
    protected global::System.Web.UI.WebControls.LinkButton MyLnkButton;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.DataGrid dgForecastList;
    protected global::System.Web.UI.WebControls.Button btnOctroiReimbursement;
    protected global::System.Web.UI.WebControls.GridView GridView1;
    protected global::System.Web.UI.WebControls.Button btnSave;
}
