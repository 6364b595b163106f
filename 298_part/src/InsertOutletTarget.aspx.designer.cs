public partial class InsertOutletTarget
{
    protected global::System.Web.UI.WebControls.Label lblMode;
    protected global::System.Web.UI.WebControls.TextBox txtJan;
    protected global::System.Web.UI.WebControls.TextBox txtJanESR;
    protected global::System.Web.UI.WebControls.TextBox txtFeb;
    protected global::System.Web.UI.WebControls.TextBox txtFebESR;
    protected global::System.Web.UI.WebControls.TextBox txtMar;
    protected global::System.Web.UI.WebControls.TextBox txtMarESR;
    protected global::System.Web.UI.WebControls.TextBox txtApr;
    protected global::System.Web.UI.WebControls.TextBox txtAprESR;
    protected global::System.Web.UI.WebControls.TextBox txtMay;
    protected global::System.Web.UI.WebControls.TextBox txtMayESR;
    protected global::System.Web.UI.WebControls.TextBox txtJun;
    protected global::System.Web.UI.WebControls.TextBox txtJunESR;
    protected global::System.Web.UI.WebControls.TextBox txtJul;
    protected global::System.Web.UI.WebControls.TextBox txtJulESR;
    protected global::System.Web.UI.WebControls.TextBox txtAug;
    protected global::System.Web.UI.WebControls.TextBox txtAugESR;
    protected global::System.Web.UI.WebControls.TextBox txtSep;
    protected global::System.Web.UI.WebControls.TextBox txtSepESR;
    protected global::System.Web.UI.WebControls.TextBox txtOct;
    protected global::System.Web.UI.WebControls.TextBox txtOctESR;
    protected global::System.Web.UI.WebControls.TextBox txtNov;
    protected global::System.Web.UI.WebControls.TextBox txtNovESR;
    protected global::System.Web.UI.WebControls.TextBox txtDec;
    protected global::System.Web.UI.WebControls.TextBox txtDecESR;
}
