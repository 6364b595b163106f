public partial class SchemeReport
{
    protected global::System.Web.UI.WebControls.DropDownList cmbFinYear;
    protected global::System.Web.UI.WebControls.DropDownList cmbScheme;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList cmbDistributor;
    protected global::System.Web.UI.WebControls.Button btnDisplay;
    protected global::System.Web.UI.WebControls.Button btnOutletDetails;
    protected global::System.Web.UI.WebControls.Button btnSummury;
    protected global::System.Web.UI.WebControls.Button btnExcel;
    protected global::System.Web.UI.WebControls.Button btnExportText;
    protected global::System.Web.UI.WebControls.Label lblRecentCriteria;
    protected global::System.Web.UI.WebControls.Label lblRegularScheme;
    protected global::System.Web.UI.WebControls.DataGrid dgSchemeReport;
    protected global::System.Web.UI.WebControls.Label lblFreeItem;
    protected global::System.Web.UI.WebControls.DataGrid dgSchemeFree;
    protected global::System.Web.UI.WebControls.Label lblExceptional;
    protected global::System.Web.UI.WebControls.DataGrid dgException;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
