public partial class MDMItemList
{
    protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
    protected global::Smile.net.DataGridNavigator DataGridNavigator1;
    protected global::System.Web.UI.WebControls.DataGrid dgMDMItems;
    protected global::Smile.net.DataGridNavigator DataGridNavigator2;
    protected global::Smile.net.DataGridNavigator DataGridNavigator3;
}
