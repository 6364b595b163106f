public partial class DistributorUploadHistory
{
    protected global::System.Web.UI.WebControls.Label lblDistibutor;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.TextBox txtDistERPCode;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Label lblLastInvoiceDate;
    protected global::System.Web.UI.WebControls.Label lblLastImportDate;
    protected global::System.Web.UI.WebControls.Label lblLastUploadDate;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.Label errLbl;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
