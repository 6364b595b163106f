public partial class frmAreaMerge
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.DropDownList ddlParent;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Button btnBack;
}
