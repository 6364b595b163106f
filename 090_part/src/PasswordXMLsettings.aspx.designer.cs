public partial class PasswordXMLsettings
{
    protected global::System.Web.UI.WebControls.TextBox txtMinLength;
    protected global::System.Web.UI.WebControls.TextBox txtMaxLength;
    protected global::System.Web.UI.WebControls.CheckBox ChkMinDigitAllowed;
    protected global::System.Web.UI.WebControls.CheckBox ChkUpperCaseEssential;
    protected global::System.Web.UI.WebControls.CheckBox ChkLowerCaseEccential;
    protected global::System.Web.UI.WebControls.TextBox txtSpecialCharAllowedList;
    protected global::System.Web.UI.WebControls.Button btnAddUpdate;
    protected global::System.Web.UI.WebControls.Label lblError;
}
