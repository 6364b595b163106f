public partial class TemplateImporting
{
    protected global::System.Web.UI.ScriptManager ScriptManager11;
    protected global::System.Web.UI.WebControls.GridView gdv;
    protected global::System.Web.UI.WebControls.Label errLabel;
    protected global::System.Web.UI.UpdatePanel UpdatePanel1;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl dvGrid;
    protected global::System.Web.UI.WebControls.Label lblActive;
    protected global::System.Web.UI.WebControls.DropDownList ddlActive;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div2;
    protected global::System.Web.UI.WebControls.Button btnTemplate;
    protected global::System.Web.UI.WebControls.Button btnHidden;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
