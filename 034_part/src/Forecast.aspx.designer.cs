public partial class Forecast
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.WebControls.Label lblPlanType;
    protected global::System.Web.UI.WebControls.DropDownList ddlPlantypeList;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.Label lblMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.Label lblYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::System.Web.UI.WebControls.Button BtnDisplay;
    protected global::System.Web.UI.WebControls.DataGrid dgForecastList;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
