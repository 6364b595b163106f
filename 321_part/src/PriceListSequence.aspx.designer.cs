public partial class PriceListSequence
{
    protected global::System.Web.UI.WebControls.Label lblItemList;
    protected global::System.Web.UI.WebControls.ListBox lbPriceListSequence;
    protected global::System.Web.UI.WebControls.Button btnRowsUP;
    protected global::System.Web.UI.WebControls.Button btnRowDown;
    protected global::System.Web.UI.WebControls.Button btAdd;
    protected global::System.Web.UI.WebControls.Button btnUpdateDisp;
    protected global::System.Web.UI.WebControls.Button btnUpdatePriceList;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.Label errLbl;
}
