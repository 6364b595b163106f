public partial class TableauPurchaseSalesDump
{
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.CheckBox chkAllDivision;
    protected global::System.Web.UI.WebControls.CheckBoxList chkItemDivision;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Label lblMessage;
}
