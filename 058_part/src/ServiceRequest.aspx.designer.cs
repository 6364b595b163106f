public partial class ServiceRequest
{
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.TextBox txtDistributorName;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected System.Web.UI.WebControls.HiddenField hdfDistributorid;
    protected System.Web.UI.WebControls.TextBox txtRequest;
    protected System.Web.UI.WebControls.FileUpload txtAttachmentPath;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
}
