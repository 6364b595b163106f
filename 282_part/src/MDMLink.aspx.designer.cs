public partial class MDMLink
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblMDMIDValue;
    protected global::System.Web.UI.WebControls.Label lblNameValue;
    protected global::System.Web.UI.WebControls.Label lblAddressValue;
    protected global::System.Web.UI.WebControls.Label lblPinValue;
    protected global::System.Web.UI.WebControls.Label lblContactPersonValue;
    protected global::System.Web.UI.WebControls.Label lblAutoCustomer;
    protected global::System.Web.UI.WebControls.TextBox txtCustomerCode;
    protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
    protected global::System.Web.UI.WebControls.Label lblSoundexCustomer;
    protected global::System.Web.UI.WebControls.CheckBoxList CheckBoxList1;
    protected global::System.Web.UI.WebControls.Button btUpdate;
    protected global::System.Web.UI.WebControls.Button btCancel;
}
