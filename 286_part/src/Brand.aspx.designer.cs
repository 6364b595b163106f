public partial class Brand
{
    protected System.Web.UI.WebControls.TextBox txtBrandName;
    protected System.Web.UI.WebControls.TextBox txtBrandAlias;
    protected System.Web.UI.WebControls.Button btSearch;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.WebControls.DataGrid dgBrand;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
}
