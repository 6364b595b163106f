public partial class DownloadSchemeTemplate
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.TextBox txtAreaName;
    protected global::System.Web.UI.WebControls.TextBox txtAreaID;
    protected global::System.Web.UI.WebControls.ListBox lstBrand;
    protected global::System.Web.UI.WebControls.RadioButtonList rblSchemeApplicable;
    protected global::System.Web.UI.WebControls.Button btnScheme;
    protected global::System.Web.UI.WebControls.Button btReset;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.CheckBox chkAllScheme;
    protected global::System.Web.UI.WebControls.CheckBoxList chkScheme;
    protected global::System.Web.UI.WebControls.Button btnDownload;
}
