public partial class DashBoardGraph
{
    protected UserControl_RedirectToLogin ucId;
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divFilterIcon;
    protected global::System.Web.UI.WebControls.Panel panelFilter;
    protected global::AjaxControlToolkit.Accordion accordion;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl btnDiv;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl save_value;
    protected global::System.Web.UI.WebControls.ImageButton btnFilter;
    protected global::System.Web.UI.WebControls.HiddenField hdnFilter;
    protected global::System.Web.UI.WebControls.HiddenField hdnFromDate;
    protected global::System.Web.UI.WebControls.HiddenField hdnToDate;
    protected global::System.Web.UI.WebControls.HiddenField hdnRegionId;
    protected global::System.Web.UI.WebControls.HiddenField hdnUOM;
    protected global::System.Web.UI.WebControls.ImageButton btnRegion;
    protected global::System.Web.UI.WebControls.Button btnBack;
    protected global::System.Web.UI.WebControls.Button btnUOM;
    protected global::AjaxControlToolkit.TabContainer TabContainer1;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
