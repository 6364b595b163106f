namespace Part321
{
public partial class TreeView
{
    protected global::System.Web.UI.WebControls.TreeView trvOrg;
}
}
