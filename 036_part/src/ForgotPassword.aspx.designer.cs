public partial class ForgotPassword
{
    protected global::System.Web.UI.WebControls.DropDownList ddlForgotPass;
    protected global::System.Web.UI.WebControls.TextBox Txtanswer;
    protected global::System.Web.UI.WebControls.Label lblmessage;
}
