// The controls AreaUserRelevanceDetails.aspx declares, which the code-behind uses.
public partial class AreaUserRelevanceDetails
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblRegion;
    protected global::System.Web.UI.WebControls.DropDownList ddlRegion;
    protected global::System.Web.UI.WebControls.Label lblState;
    protected global::System.Web.UI.WebControls.DropDownList ddlState;
    protected global::System.Web.UI.WebControls.TextBox txtuser;
    protected global::System.Web.UI.WebControls.Button btnInsert;
    protected global::System.Web.UI.WebControls.Button btnEdit;
    protected global::System.Web.UI.WebControls.Button btnDelete;
    protected global::System.Web.UI.WebControls.Button btnCancle;
    protected global::System.Web.UI.WebControls.Label lblerr;
}
