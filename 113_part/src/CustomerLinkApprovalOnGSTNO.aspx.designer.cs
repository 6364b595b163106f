public partial class CustomerLinkApprovalOnGSTNO
{
    protected global::System.Web.UI.WebControls.Label lblState;
    protected global::System.Web.UI.WebControls.DropDownList ddlState;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList cmbDistributor;
    protected global::System.Web.UI.WebControls.Button btSearch;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.DataGrid grdData;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
