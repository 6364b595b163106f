public partial class ViewAreaTreeImage
{
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.TreeView tvCategories;
    protected global::System.Web.UI.WebControls.Button btnAdd;
}
