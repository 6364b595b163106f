namespace pridaTia
{
    public partial class TemplateImporting
    {
        protected UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.GridView gdv;
        protected global::System.Web.UI.WebControls.Label errLabel;
        protected global::System.Web.UI.WebControls.DropDownList ddlActive;
        protected global::System.Web.UI.WebControls.Button btnTemplate;
        protected global::System.Web.UI.WebControls.Button btnHidden;
        protected global::System.Web.UI.WebControls.Button btnReset;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
