public partial class InsertTargetBRINELIN
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblMode;
    protected global::System.Web.UI.WebControls.TextBox txtJan;
    protected global::System.Web.UI.WebControls.TextBox txtFeb;
    protected global::System.Web.UI.WebControls.TextBox txtMar;
    protected global::System.Web.UI.WebControls.TextBox txtApr;
    protected global::System.Web.UI.WebControls.TextBox txtMay;
    protected global::System.Web.UI.WebControls.TextBox txtJun;
    protected global::System.Web.UI.WebControls.TextBox txtJul;
    protected global::System.Web.UI.WebControls.TextBox txtAug;
    protected global::System.Web.UI.WebControls.TextBox txtSep;
    protected global::System.Web.UI.WebControls.TextBox txtOct;
    protected global::System.Web.UI.WebControls.TextBox txtNov;
    protected global::System.Web.UI.WebControls.TextBox txtDec;
    protected global::System.Web.UI.WebControls.Button btUpdate;
    protected global::System.Web.UI.WebControls.Button btnCancel;
}
