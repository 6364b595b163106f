public partial class SelsalixTableView
{
    protected global::System.Web.UI.WebControls.DropDownList ddlTable;
    protected global::System.Web.UI.WebControls.ListBox lstColumns;
    protected global::System.Web.UI.HtmlControls.HtmlTable tblDynamic;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trDate;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divButtons;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExcel;
    protected global::System.Web.UI.WebControls.PlaceHolder downloadLinksPlaceholder;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid dgSelsalixTableView;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
