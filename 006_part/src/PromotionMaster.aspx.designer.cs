public partial class PromotionMaster
{
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Label lblICode;
    protected System.Web.UI.WebControls.TextBox txtCode;
    protected System.Web.UI.WebControls.Button btSearch;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected System.Web.UI.WebControls.DataGrid dgItemLink;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
