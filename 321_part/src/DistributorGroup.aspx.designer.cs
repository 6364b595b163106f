public partial class DistributorGroup
{
    protected global::System.Web.UI.WebControls.TextBox txtDistributorGroup;
    protected global::System.Web.UI.WebControls.TextBox txtAlias;
    protected global::System.Web.UI.WebControls.Button btSearch;
    protected global::System.Web.UI.WebControls.Button btReset;
    protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
    protected global::System.Web.UI.WebControls.Button Export;
    protected global::System.Web.UI.WebControls.Button Text;
    protected global::System.Web.UI.WebControls.ListBox lbNodes;
    protected global::Smile.net.DataGridNavigator DataGridNavigator1;
    protected global::Smile.net.DataGridNavigator DataGridNavigator2;
    protected global::Smile.net.DataGridNavigator DataGridNavigator3;
    protected global::System.Web.UI.WebControls.DataGrid dgDistributorGroup;
}
