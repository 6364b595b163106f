public partial class ErrorMessage
{
    protected global::System.Web.UI.WebControls.Label lblErrorDetails;
}
