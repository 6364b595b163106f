// Its two uploads are stubs/MultipleFileUpload's FileUpload: Mono's lacks PostedFiles, which the page reads.
public partial class PODDetails
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.Label lblCustomer;
    protected global::System.Web.UI.WebControls.Label lblInvoice;
    protected global::System.Web.UI.WebControls.Label lblInvoiceDate;
    protected global::System.Web.UI.WebControls.Label myActivity;
    protected global::MultipleFileUpload.FileUpload fuPODImage;
    protected global::System.Web.UI.WebControls.CheckBox chkInvoice;
    protected global::System.Web.UI.WebControls.CheckBox ChkPOD;
    protected global::System.Web.UI.WebControls.CheckBox ChkOther;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtOther1;
    protected global::System.Web.UI.WebControls.GridView dgInvoice;
    protected global::System.Web.UI.WebControls.Image podImage;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divImage;
    protected global::System.Web.UI.WebControls.TextBox txtPONumber;
    protected global::System.Web.UI.WebControls.Button btnPONumber;
    protected global::MultipleFileUpload.FileUpload FileUploadPO;
    protected global::System.Web.UI.WebControls.Button btnUploadPO;
    protected global::System.Web.UI.WebControls.GridView dgPO;
    protected global::System.Web.UI.WebControls.Image poImage;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPoImage;
    protected global::System.Web.UI.WebControls.Label lblConfirmation;
    protected global::System.Web.UI.WebControls.Label lblPOImageName;
    protected global::System.Web.UI.WebControls.Image ImgExistingPO;
    protected global::System.Web.UI.WebControls.HiddenField hdnFileName;
}
