public partial class DistributorAdditionalInformation
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label errLabel;
    protected global::System.Web.UI.WebControls.TextBox txtClientId;
    protected global::System.Web.UI.WebControls.TextBox txtWareHouseId;
    protected global::System.Web.UI.WebControls.TextBox txtLoginId;
    protected global::System.Web.UI.WebControls.TextBox txtPass;
    protected global::System.Web.UI.WebControls.Button btnAdd;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Button btnCancel;
}
