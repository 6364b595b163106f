public partial class SalesDetailsRemarksReport {
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.Button btnImport;
    protected global::System.Web.UI.WebControls.Button btnExportToExcel;
    protected global::System.Web.UI.WebControls.DataGrid dgRemarks;
}
