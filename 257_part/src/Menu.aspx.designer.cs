public partial class Menu
{
    protected System.Web.UI.WebControls.Label lblPageHeader;
    protected System.Web.UI.HtmlControls.HtmlGenericControl btnDiv;
    protected System.Web.UI.HtmlControls.HtmlInputHidden hdnMenuImageId;
    protected System.Web.UI.HtmlControls.HtmlInputHidden hdnMenuImageName;
    protected System.Web.UI.WebControls.Panel panelDashboard2;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected System.Web.UI.WebControls.Label lblDashBoard2;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected System.Web.UI.WebControls.DataGrid dgDashBoard2;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
}
