public partial class SelrarenStockSaleReport
{
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.DropDownList ddlRegion;
    protected global::System.Web.UI.WebControls.DropDownList ddlState;
    protected global::System.Web.UI.WebControls.DropDownList ddlTM;
    protected global::System.Web.UI.WebControls.ListBox lstDistributor;
    protected global::System.Web.UI.WebControls.CheckBoxList chkLstColumns;
    protected global::System.Web.UI.WebControls.CheckBox chkSummary;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Label lblTable;
}
