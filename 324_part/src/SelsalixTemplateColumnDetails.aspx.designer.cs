public partial class SelsalixTemplateColumnDetails
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblMode;
    protected global::System.Web.UI.WebControls.TextBox txtColumnSequance;
    protected global::System.Web.UI.WebControls.TextBox txtColumnName;
    protected global::System.Web.UI.WebControls.TextBox txtColumnWidth;
    protected global::System.Web.UI.WebControls.Label lblBaseTable;
    protected global::System.Web.UI.WebControls.DropDownList ddlBaseTable;
    protected global::System.Web.UI.WebControls.Label lblBaseTableColumn;
    protected global::System.Web.UI.WebControls.DropDownList ddlBaseTableColumn;
    protected global::System.Web.UI.WebControls.Label lblReferenceTable;
    protected global::System.Web.UI.WebControls.DropDownList ddlReferenceTable;
    protected global::System.Web.UI.WebControls.Label lblReferenceTableColumn;
    protected global::System.Web.UI.WebControls.DropDownList ddlReferenceTableColumn;
    protected global::System.Web.UI.WebControls.TextBox txtDefaultVal;
    protected global::System.Web.UI.WebControls.DropDownList ddlGroupId;
    protected global::System.Web.UI.WebControls.TextBox txtCriteriaCluase;
    protected global::System.Web.UI.WebControls.DropDownList ddlValRuleId;
    protected global::System.Web.UI.WebControls.TextBox txtValidationMsg;
    protected global::System.Web.UI.WebControls.CheckBox chkVisible;
    protected global::System.Web.UI.WebControls.CheckBox chkIsNumericValid;
    protected global::System.Web.UI.WebControls.CheckBox chkIsBit;
    protected global::System.Web.UI.WebControls.CheckBox chkIsIDValidation;
    protected global::System.Web.UI.WebControls.CheckBox chkIsDuplicate;
    protected global::System.Web.UI.WebControls.CheckBox chkIsCompulsary;
    protected global::System.Web.UI.WebControls.CheckBox chkIsPrimary;
    protected global::System.Web.UI.WebControls.HiddenField hfColDetails;
    protected global::System.Web.UI.WebControls.Button btnAddGrid;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.GridView gvColumnDetails;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Button btnAddToDtails;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.Button btnCancel1;
}
