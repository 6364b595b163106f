public partial class DistributorDivision
{
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.Label lblDivision;
    protected global::System.Web.UI.WebControls.DropDownList ddlDivision;
    protected global::System.Web.UI.WebControls.Label lblSalesman;
    protected global::System.Web.UI.WebControls.DropDownList ddlSalesman;
    protected global::System.Web.UI.WebControls.Label lblOption;
    protected global::System.Web.UI.WebControls.DropDownList ddlOption;
    protected global::System.Web.UI.WebControls.Button Export;
    protected global::System.Web.UI.WebControls.Button btSearch;
    protected global::System.Web.UI.WebControls.Button btReset;
    protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
    protected global::System.Web.UI.WebControls.DataGrid dgDistributorDivSalesman;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected global::Smile.net.DataGridNavigator DataGridNavigator2;
    protected global::Smile.net.DataGridNavigator DataGridNavigator1;
    protected global::Smile.net.DataGridNavigator DataGridNavigator3;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
