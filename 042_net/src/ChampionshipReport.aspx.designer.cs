public partial class ChampionshipReport
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.DropDownList ddlScheme;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.Button btnExport;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblMessage;
    protected global::System.Web.UI.WebControls.GridView dgChampionship;
}
