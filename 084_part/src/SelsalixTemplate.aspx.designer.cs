//------------------------------------------------------------------------------
// The controls of SelsalixTemplate.aspx that the code-behind uses.
//------------------------------------------------------------------------------

public partial class SelsalixTemplate
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblTemplate;
    protected global::System.Web.UI.WebControls.DropDownList ddlTemplate;
    protected global::System.Web.UI.WebControls.Label lblDiv;
}
