public partial class dashboardTrial
{
    protected global::System.Web.UI.WebControls.Label Label1;
}
