public partial class PostedTableCreation
{
    protected global::UserControl_RedirectToLogin ucId;
    protected global::System.Web.UI.WebControls.DropDownList ddlTableName;
    protected global::System.Web.UI.HtmlControls.HtmlTableCell displayTd;
    protected global::System.Web.UI.WebControls.TextBox txtFromDt;
    protected global::System.Web.UI.WebControls.TextBox txtToDt;
    protected global::System.Web.UI.WebControls.Button btnCreateTable;
    protected global::System.Web.UI.WebControls.Label lblErrortMessage;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
