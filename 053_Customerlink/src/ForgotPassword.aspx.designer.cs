public partial class ForgotPassword
{
    protected global::AjaxControlToolkit.ToolkitScriptManager ToolkitScriptManager1;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.Image Image2;
    protected global::System.Web.UI.WebControls.Label Label2;
    protected global::System.Web.UI.WebControls.Label Label3;
    protected global::System.Web.UI.WebControls.Label lblForPass;
    protected global::System.Web.UI.WebControls.DropDownList ddlForgotPass;
    protected global::System.Web.UI.WebControls.TextBox Txtanswer;
    protected global::System.Web.UI.WebControls.Label lblmessage;
    protected global::System.Web.UI.WebControls.Button btnSubmitForgotPass;
    protected global::System.Web.UI.WebControls.Button btnResetForgotPass;
    protected global::System.Web.UI.WebControls.Button btnCancle;
    protected global::AjaxControlToolkit.TabPanel TabPan_ForgotPass2;
    protected global::AjaxControlToolkit.TabContainer FoogotPassTab;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
