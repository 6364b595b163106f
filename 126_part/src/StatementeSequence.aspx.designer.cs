public partial class StatementeSequence
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.ListBox lblGraphSequence;
    protected global::System.Web.UI.WebControls.Button btnRowsUP;
    protected global::System.Web.UI.WebControls.Button btnRowDown;
    protected global::System.Web.UI.WebControls.Button btnFinish;
}
