public partial class OrgTree
{
    protected global::System.Web.UI.WebControls.TreeView tvCategories;
}
