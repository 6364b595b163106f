public partial class BFTargetDashboardGraph
{
    protected global::System.Web.UI.WebControls.Label lblCriteria;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
