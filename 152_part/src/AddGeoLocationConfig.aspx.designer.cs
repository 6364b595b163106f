public partial class AddGeoLocationConfig
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblerror;
    protected global::System.Web.UI.WebControls.TextBox txtKey;
    protected global::System.Web.UI.WebControls.Table FieldsPlaceholder;
    protected global::System.Web.UI.WebControls.Button btnAddMore;
    protected global::System.Web.UI.WebControls.Button btnAdd;
    protected global::System.Web.UI.WebControls.Button btnCancel;
}
