public partial class PriceListMaster
{
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.Button btSearch;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.Button Export;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected System.Web.UI.WebControls.DataGrid dgPriceList;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
}
