public partial class SchemeDashboard
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.CheckBox chkAllProclaimzSchemes;
    protected global::System.Web.UI.WebControls.DataGrid dgProClaimzSchemes;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Label lblSuccessMsg;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
}
