public partial class DistributorProductContributionDetails
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblBrand;
    protected global::System.Web.UI.WebControls.TextBox txtBrandPer;
    protected global::System.Web.UI.WebControls.DataGrid dgItemList;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
}
