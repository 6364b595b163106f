public partial class InsertTarget
{
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    protected global::System.Web.UI.WebControls.Label lblMode;
    protected global::System.Web.UI.WebControls.Label lblUOM;
    protected global::System.Web.UI.WebControls.DropDownList ddlUOM;
    protected global::System.Web.UI.WebControls.Panel panelTable;
    protected global::System.Web.UI.WebControls.Button btUpdate;
    protected global::System.Web.UI.WebControls.Button btnDelete;
    protected global::System.Web.UI.WebControls.Button btnCancel;
}
