public partial class StockAnalysis
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.MultiView mvStock;
    protected global::System.Web.UI.WebControls.View View1;
    protected global::System.Web.UI.WebControls.View View2;
    protected global::System.Web.UI.WebControls.Label lblHeading;
    protected global::System.Web.UI.WebControls.Label lblDateMessage;
    protected global::System.Web.UI.WebControls.ListBox lstGroup;
    protected global::System.Web.UI.WebControls.ListBox lstRows;
    protected global::System.Web.UI.WebControls.ListBox lstColumns;
    protected global::System.Web.UI.WebControls.Button btnAddRows;
    protected global::System.Web.UI.WebControls.Button btnRemoveRow;
    protected global::System.Web.UI.WebControls.Button btnRowsUP;
    protected global::System.Web.UI.WebControls.Button btnRowDown;
    protected global::System.Web.UI.WebControls.Button btnAddCol;
    protected global::System.Web.UI.WebControls.Button btnRemoveCol;
    protected global::System.Web.UI.WebControls.Button btnColUp;
    protected global::System.Web.UI.WebControls.Button btnColDown;
    protected global::System.Web.UI.WebControls.Button btnColToRow;
    protected global::System.Web.UI.WebControls.Button btnRowToCol;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.DropDownList ddlCriteria;
    protected global::System.Web.UI.WebControls.DropDownList ddlValue;
    protected global::System.Web.UI.WebControls.Button btnAddCriteria;
    protected global::System.Web.UI.WebControls.ListBox lstCriteria;
    protected global::System.Web.UI.WebControls.Button btnRemoveCriteria;
    protected global::System.Web.UI.WebControls.Button btnGenrate;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Button btnBack;
}
