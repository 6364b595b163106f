public partial class UOMKeyDetails
{
    protected global::System.Web.UI.WebControls.Label lblHeading;
    protected global::System.Web.UI.WebControls.Label lblUOMKey;
    protected global::System.Web.UI.WebControls.TextBox txtUOMKey;
    protected global::System.Web.UI.WebControls.Label lblFormula;
    protected global::System.Web.UI.WebControls.TextBox txtFormula;
    protected global::System.Web.UI.WebControls.Label errLabel;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Button btnDelete;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.ListBox lbNodes;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
