public partial class HierarchyLevelSequence
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.RadioButton rbArea;
    protected System.Web.UI.WebControls.RadioButton rbProduct;
    protected System.Web.UI.WebControls.ListBox lbAreaSequence;
    protected System.Web.UI.WebControls.Button btnRowsUP;
    protected System.Web.UI.WebControls.Button btnRowDown;
    protected System.Web.UI.WebControls.Button btAdd;
    protected System.Web.UI.WebControls.TextBox txtAreaLevel;
    protected System.Web.UI.WebControls.Button btnLevelAdd;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
}
