public partial class MonthlyJourneyPlan
{
    protected global::System.Web.UI.ScriptManager Scriptmanager1;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divFilter;
    protected global::System.Web.UI.WebControls.Label lblExecutive;
    protected global::System.Web.UI.WebControls.DropDownList ddlExecutive;
    protected global::System.Web.UI.WebControls.Label lblMonthYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonthYear;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.Calendar Calendar1;
    protected global::System.Web.UI.WebControls.Label myModalLabel;
    protected global::System.Web.UI.UpdatePanel UplSearch;
    protected global::System.Web.UI.WebControls.RadioButtonList rblResult;
    protected global::System.Web.UI.WebControls.TextBox txtSearch;
    protected global::AjaxControlToolkit.AutoCompleteExtender aceCname;
    protected global::AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected global::System.Web.UI.WebControls.HiddenField hdfid;
    protected global::System.Web.UI.WebControls.Button btnAdd;
    protected global::System.Web.UI.WebControls.ListBox lstDist;
    protected global::System.Web.UI.WebControls.Button btnRemove;
    protected global::System.Web.UI.UpdatePanel UplRowCol;
    protected global::System.Web.UI.WebControls.ListBox lstOtherFields;
    protected global::System.Web.UI.WebControls.ListBox otherFields;
    protected global::System.Web.UI.WebControls.Button btnAddNew;
    protected global::System.Web.UI.WebControls.Button btnClose;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Label Label2;
    protected global::System.Web.UI.UpdatePanel UpdatePanel1;
    protected global::System.Web.UI.WebControls.Label lblName;
    protected global::System.Web.UI.WebControls.TextBox txtName;
    protected global::System.Web.UI.WebControls.Label lblAlias;
    protected global::System.Web.UI.WebControls.TextBox txtAlias;
    protected global::System.Web.UI.WebControls.Button btnClose1;
    protected global::System.Web.UI.WebControls.Button btnSave1;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
