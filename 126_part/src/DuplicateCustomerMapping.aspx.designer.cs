public partial class DuplicateCustomerMapping
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.FileUpload fileUpload;
    protected global::System.Web.UI.WebControls.Button btnUpload;
    protected global::System.Web.UI.WebControls.Label lblError;
}
