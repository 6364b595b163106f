public partial class AssetActivityDetails
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid dgReportGrid;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
