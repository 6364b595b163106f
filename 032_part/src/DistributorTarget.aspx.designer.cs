public partial class DistributorTarget
{
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList cmbDistributor;
    protected global::System.Web.UI.WebControls.DropDownList cmbYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlType;
    protected global::System.Web.UI.WebControls.Button btGetTarget;
    protected global::System.Web.UI.WebControls.Button btReset;
    protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
    protected global::Smile.net.DataGridNavigator DataGridNavigator1;
    protected global::Smile.net.DataGridNavigator DataGridNavigator2;
    protected global::Smile.net.DataGridNavigator DataGridNavigator3;
    protected global::System.Web.UI.WebControls.DataGrid dgDistributorTarget;
    protected global::System.Web.UI.WebControls.GridView grdTotal;
}
