public partial class DealerwiseSalesExits
{
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.TextBox txtFranchiseName;
    protected global::System.Web.UI.WebControls.TextBox txtFromMonth;
    protected global::System.Web.UI.WebControls.TextBox txtToMonth;
    protected global::System.Web.UI.WebControls.TextBox txtFranchiseNameMonth;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.TextBox txt_Distributor;
    protected global::System.Web.UI.WebControls.HiddenField hdfDistributorid;
    protected global::System.Web.UI.WebControls.CheckBox ChkValidatedDealers;
    protected global::System.Web.UI.WebControls.CheckBox chkNoBusiness;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExoprtToExcel;
    protected global::System.Web.UI.WebControls.Label lblDisplay;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
