public partial class CompanyPurchaseVerification
{
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.DataGrid dgPurchases;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
