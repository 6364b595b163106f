public partial class ItemLinkAuto
{
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    protected global::System.Web.UI.WebControls.TextBox txtDistributorName;
    protected global::System.Web.UI.WebControls.HiddenField hdfDistributorid;
    protected global::AjaxControlToolkit.AutoCompleteExtender aceDistributor;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.CheckBox chkTransaction;
    protected global::System.Web.UI.WebControls.CheckBox chkItemLinkName;
    protected global::System.Web.UI.WebControls.Button btnVerify;
    protected global::System.Web.UI.WebControls.ImageButton ImageButton1;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label lblTable;
}
