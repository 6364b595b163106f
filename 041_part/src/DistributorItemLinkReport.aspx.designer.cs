public partial class DistributorItemLinkReport
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.TextBox txt_Distributor;
    protected global::AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected global::AjaxControlToolkit.AutoCompleteExtender CustAutoCompleteExtender1;
    protected global::System.Web.UI.WebControls.HiddenField hdfDistributorid;
    protected global::System.Web.UI.WebControls.Button btnAdd;
    protected global::System.Web.UI.WebControls.Button btnRemove;
    protected global::System.Web.UI.WebControls.ListBox lstDistributor;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnExcel;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid dgDistItemLink;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
