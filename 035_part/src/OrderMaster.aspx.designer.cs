public partial class OrderMaster
{
    protected System.Web.UI.WebControls.Label lblHeading;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.TextBox txtIndentDate;
    protected System.Web.UI.WebControls.TextBox txtDispatchDate;
    protected System.Web.UI.WebControls.TextBox txtContact;
    protected System.Web.UI.WebControls.DropDownList ddlOption;
    protected System.Web.UI.WebControls.Button btnSearch;
    protected System.Web.UI.WebControls.Button btnAddNew;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.DataGrid dgOrder;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
}
