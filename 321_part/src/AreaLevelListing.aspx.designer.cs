public partial class AreaLevelListing
{
    protected global::System.Web.UI.WebControls.Label lblTitle;
    protected global::System.Web.UI.WebControls.Label lblArea;
    protected global::System.Web.UI.WebControls.ListBox lbAreaLevel;
    protected global::System.Web.UI.WebControls.Button btnRowsUP;
    protected global::System.Web.UI.WebControls.Button btnRowDown;
    protected global::System.Web.UI.WebControls.Button btAdd;
    protected global::System.Web.UI.WebControls.Button btnUpdateDisp;
    protected global::System.Web.UI.WebControls.Button btnAddLevel;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
}
