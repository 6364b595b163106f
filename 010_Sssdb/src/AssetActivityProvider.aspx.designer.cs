public partial class AssetActivityProvider
{
    protected global::System.Web.UI.WebControls.Button btnDeallocate;
    protected global::System.Web.UI.WebControls.CheckBoxList chkUserAllocated;
    protected global::System.Web.UI.WebControls.Button btnAssign;
    protected global::System.Web.UI.WebControls.CheckBoxList chkUser;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
