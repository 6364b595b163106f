public partial class PasswordPolicyToUser
{
    protected global::System.Web.UI.WebControls.Label lblMinandMaxLengh;
    protected global::System.Web.UI.WebControls.Label lblFirstMessage;
    protected global::System.Web.UI.WebControls.Label lblforNumberLength;
    protected global::System.Web.UI.WebControls.Label lblForUppcaseLength;
    protected global::System.Web.UI.WebControls.Label lblForLowcaseLength;
    protected global::System.Web.UI.WebControls.Label lblForSpecialCharAllowed;
    protected global::System.Web.UI.WebControls.Label lblForspecialCharLength;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
