public partial class UploadFiles
{
    protected System.Web.UI.WebControls.Label lblMsg;
    protected System.Web.UI.WebControls.Label lblError;
}
