public partial class DistributorReOrderLevel
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlFinYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.Button btnOk;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Label lblSaveMessage;
    protected global::System.Web.UI.WebControls.DataGrid dgDistItemOpeningStock;
    protected global::System.Web.UI.WebControls.DataGrid dgDistOrItem;
}
