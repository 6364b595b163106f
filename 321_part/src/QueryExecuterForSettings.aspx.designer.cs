public partial class QueryExecuterForSettings
{
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.HtmlControls.HtmlTable tblQueryExecuter;
    protected global::System.Web.UI.WebControls.TextBox txtQuery;
    protected global::System.Web.UI.WebControls.Button btnExecute;
    protected global::System.Web.UI.WebControls.Button btnExportExcel;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.CheckBox chkColHead;
    protected global::System.Web.UI.WebControls.CheckBox chkSrNo;
    protected global::System.Web.UI.WebControls.DropDownList cmbFormat;
    protected global::System.Web.UI.WebControls.Button btnExcel;
    protected global::System.Web.UI.WebControls.DataGrid dgOutput;
}
