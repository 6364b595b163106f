public partial class MDMItemLink
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblMDMIDValue;
    protected global::System.Web.UI.WebControls.Label lblNameValue;
    protected global::System.Web.UI.WebControls.Label lblVolumeValue;
    protected global::System.Web.UI.WebControls.Label lblAutoItem;
    protected global::System.Web.UI.WebControls.TextBox txtItemCode;
    protected global::System.Web.UI.WebControls.HiddenField hdfItemid;
    protected global::System.Web.UI.WebControls.Label lblSoundexCustomer;
    protected global::System.Web.UI.WebControls.CheckBoxList CheckBoxList1;
    protected global::System.Web.UI.WebControls.Button btUpdate;
    protected global::System.Web.UI.WebControls.Button btCancel;
}
