public partial class DashboardNewUI
{
    protected UserControl_RedirectToLogin ucId;

    protected System.Web.UI.HtmlControls.HtmlIframe ifurlDashboard;
}
