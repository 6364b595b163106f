public partial class ReportTransactionTrans
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.MultiView mvStnsls;
    protected global::System.Web.UI.WebControls.Label lblDateMessage;
    protected global::System.Web.UI.WebControls.DropDownList cmbOption;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.Label lblNDays;
    protected global::System.Web.UI.WebControls.TextBox txtNDays;
    protected global::System.Web.UI.WebControls.ListBox lstGroup;
    protected global::System.Web.UI.WebControls.ListBox lstRows;
    protected global::System.Web.UI.WebControls.ListBox lstColumns;
    protected global::System.Web.UI.WebControls.DropDownList ddlCriteria;
    protected global::System.Web.UI.WebControls.DropDownList ddlValue;
    protected global::System.Web.UI.WebControls.ListBox lstValue;
    protected global::System.Web.UI.WebControls.RadioButtonList rdoRowCol;
    protected global::System.Web.UI.WebControls.DropDownList ddlInvTP;
    protected global::System.Web.UI.WebControls.Panel PanelOutputIn;
    protected global::System.Web.UI.WebControls.DropDownList ddlValueQty;
}
