public partial class SecurityQuestions
{
    protected global::System.Web.UI.WebControls.Label lblQuestionset;
    protected global::System.Web.UI.WebControls.DropDownList DDLSecurityQuestion;
    protected global::System.Web.UI.WebControls.TextBox Txtanswer;
    protected global::System.Web.UI.WebControls.Label lblForgotMessage;
}
