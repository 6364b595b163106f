// Its upload is stubs/MultipleFileUpload's FileUpload: Mono's lacks HasFiles, which the page reads.
public partial class PurchaseOrderSchemeDetails
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblHeadMode;
    protected global::System.Web.UI.WebControls.TextBox txtSchemeName;
    protected global::System.Web.UI.WebControls.TextBox cboFromDate;
    protected global::System.Web.UI.WebControls.TextBox cboToDate;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.ListBox cboDistributor;
    protected global::System.Web.UI.WebControls.Label lblProduct;
    protected global::System.Web.UI.WebControls.ListBox cboProduct;
    protected global::System.Web.UI.WebControls.TextBox txtSchemeRule;
    protected global::System.Web.UI.WebControls.TextBox txtSchemeBenefit;
    protected global::System.Web.UI.WebControls.TextBox txtRemarks;
    protected global::MultipleFileUpload.FileUpload btnUploadFile;
    protected global::System.Web.UI.WebControls.HiddenField hdnFiles;
    protected global::System.Web.UI.WebControls.HiddenField hdfExistedFiles;
    protected global::System.Web.UI.WebControls.PlaceHolder SelectedFiles;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Button btnDelete;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.Label lblErrorMessage;
}
