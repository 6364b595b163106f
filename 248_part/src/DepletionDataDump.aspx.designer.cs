public partial class DepletionDataDump
{
    protected global::System.Web.UI.WebControls.HiddenField DepletionDataDumpId;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.ListBox lstDistributor;
    protected global::System.Web.UI.WebControls.TextBox txtSeperator;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.Button btnExport;
    protected global::System.Web.UI.WebControls.Button btnCSV;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label lblCriteria;
    protected global::System.Web.UI.WebControls.Label lblReport;
}
