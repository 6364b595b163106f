public partial class ReportingCutOffDate
{
    protected global::System.Web.UI.WebControls.ListBox lbNodes;
    protected global::System.Web.UI.WebControls.RadioButton rbtYes;
    protected global::System.Web.UI.WebControls.RadioButton rbtNo;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trGlobalrep;
    protected global::System.Web.UI.WebControls.Label lblGlobalrep;
    protected global::System.Web.UI.WebControls.RadioButton rbtYesGlobalcutoff;
    protected global::System.Web.UI.WebControls.RadioButton rbtNoGlobalcutoff;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trAllDealer;
    protected global::System.Web.UI.WebControls.Label lblAllDealers;
    protected global::System.Web.UI.WebControls.RadioButton rbtYesAllDealers;
    protected global::System.Web.UI.WebControls.RadioButton rbtNoAllDealers;
    protected global::System.Web.UI.WebControls.Label lblDayOfMonth;
    protected global::System.Web.UI.WebControls.TextBox txtDayOfMonth;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trImposeAuto;
    protected global::System.Web.UI.WebControls.Label lblImposeAuto;
    protected global::System.Web.UI.WebControls.RadioButton rbtYesImposeAuto;
    protected global::System.Web.UI.WebControls.RadioButton rbtNoImposeAuto;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divgvDealersInfo;
    protected global::System.Web.UI.WebControls.GridView gvDealersInfo;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
}
