public partial class MDMCustomerReport
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.DropDownList ddlValue;
    protected global::System.Web.UI.WebControls.TextBox txtFromDt;
    protected global::System.Web.UI.WebControls.TextBox txtToDt;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.GridView gdvMDMCustomer;
}
