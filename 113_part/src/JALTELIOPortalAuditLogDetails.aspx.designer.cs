public partial class JALTELIOPortalAuditLogDetails
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.Label lblUser;
    protected global::System.Web.UI.WebControls.TextBox txt_User;
    protected global::AjaxControlToolkit.AutoCompleteExtender CustAutoCompleteExtender1;
    protected global::AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected global::System.Web.UI.WebControls.Label lblOption;
    protected global::System.Web.UI.WebControls.DropDownList ddlOption;
    protected global::System.Web.UI.WebControls.HiddenField hdfUserid;
    protected global::System.Web.UI.WebControls.Label lblFrom;
    protected global::System.Web.UI.WebControls.TextBox txtFromMonth;
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected global::System.Web.UI.WebControls.Label lblto;
    protected global::System.Web.UI.WebControls.TextBox txtToMonth;
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected global::System.Web.UI.WebControls.Label lblOption0;
    protected global::System.Web.UI.WebControls.DropDownList ddlFranchise;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExportToExcel;
    protected global::System.Web.UI.WebControls.Label lblDisplay;
    protected global::System.Web.UI.WebControls.DataGrid dgAudigLogdetails;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected global::Smile.net.DataGridNavigator DataGridNavigator2;
    protected global::Smile.net.DataGridNavigator DataGridNavigator1;
    protected global::Smile.net.DataGridNavigator DataGridNavigator3;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
