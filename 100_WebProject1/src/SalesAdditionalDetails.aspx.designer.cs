public partial class SalesAdditionalDetails
{
    protected global::System.Web.UI.WebControls.TextBox txtFromDt;
    protected global::System.Web.UI.WebControls.TextBox txtToDt;
    protected global::System.Web.UI.WebControls.TextBox txtVoucherNumber;
    protected global::System.Web.UI.WebControls.TextBox txtNoOfRecordtoFetch;
    protected global::System.Web.UI.WebControls.CheckBox chkExistingrecord;
    protected global::System.Web.UI.WebControls.Button btnSaveAdditionalDetails;
    protected global::System.Web.UI.WebControls.Button btnUpdateRecord;
    protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
    protected global::System.Web.UI.WebControls.Label errLabel;
    protected global::System.Web.UI.WebControls.GridView gdv;
}
