public partial class ExpandCollapseGrid
{
    protected global::System.Web.UI.WebControls.ListBox lstDistributor;
    protected global::System.Web.UI.WebControls.Label lblT_Outlet;
    protected global::System.Web.UI.WebControls.Label lblOutlet;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlUnit;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.Label lblShowSelectedItem;
    protected global::System.Web.UI.WebControls.Label lblYear;
    protected global::System.Web.UI.WebControls.Label lblUom;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDisCount;
    protected global::System.Web.UI.WebControls.Label lblDistCount;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DivExcel;
    protected global::System.Web.UI.WebControls.Button btExcel;
    protected global::System.Web.UI.WebControls.GridView gvCustomers;
}
