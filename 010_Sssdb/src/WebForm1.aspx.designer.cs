public partial class WebForm1
{
    protected global::System.Web.UI.WebControls.TreeView tvCategories;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
